/*
 * Panel behaviour with two actions: whatThis maps a help index from 1 to 6 to a fixed tip string
 * and shows it in the global alert box, and hide deactivates this panel's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
public class BaseUI : MonoBehaviour
{
    public void whatThis(int i)
    {
        string str = "";
        switch (i)
        {
            case 1:
                str = "灵根越少，灵气吸收基础速度越快，灵根也能提升相应战斗属性的效果";
                break;
             case 2:
                str = "不设置继承人，则默认选择战力最高";
                break;
            case 3:
                str = "影响血量、防御";
                break;
            case 4:
                str = "少量影响攻击、防御、血量";
                break;
            case 5:
                str = "影响攻击 ";
                break;
            case 6:
                str = "影响暴击、闪避";
                break;
        }
        // Any other index leaves str empty, so an empty alert is shown.
        Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(str);
    }
    public void hide()
    {
        gameObject.SetActive(false);
    }
}
