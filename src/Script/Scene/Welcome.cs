/*
 * Sect selection before a new game. dropDownChange stores the chosen index in comeFrom and shows
 * that sect's trait; indices above 1 stay locked until the PlayerPrefs key "menpai" plus the index
 * holds a nonzero value, which rewardCallback sets. beginGame either shows a rewarded ad for a
 * locked pick or, given a non-empty name, resets global data and builds the starting gangs, each
 * with one master role.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Script.Scene
{
    public class Welcome : MonoBehaviour
    {
        private int comeFrom = 0;
        // Start is called before the first frame update
        void Start()
        {
        }
        public void dropDownChange(int value)
        {
            comeFrom = value;
            // descs here and comeFroms in beginGame share index order, so value must be 0 to 7 and
            // both arrays must change together.
            string[] descs = { "幻岛拥有奇幻阵法，战斗中拥有8%额外闪避加成", "乐善好施，与其他门派关系成长快50%", "嗜血的门派，有特殊秘术，战斗中敌人的血量消耗，在战斗后会转为自身修炼的灵气", "战胜对手有8%概率偷学到他的随机功法，功法栏满了就不会再学", "弟子采集灵草快30%，炼丹成功率提升20%","弟子获取兽丹快30%，炼器成功率提升20%", "由各种家族组成的门派，讲究后代培养，培养出弟子各资质额外提高10点", "对五行灵根研究的门派，战斗中全属性加15%"};
            transform.Find("texing").GetComponent<Text>().text = "门派特性：" + descs[value];
            // PlayerPrefs.GetInt returns 0 for a missing key, so a never-unlocked sect reads as
            // locked; indices 0 and 1 are always open.
            int needReward = PlayerPrefs.GetInt("menpai" + value);
            if(value > 1 && needReward == 0)
            {
                transform.Find("go").Find("Text").GetComponent<Text>().text = "  解锁";
                transform.Find("go").Find("Image").gameObject.SetActive(true);
            } else
            {
                transform.Find("go").Find("Text").GetComponent<Text>().text = "开始修仙";
                transform.Find("go").Find("Image").gameObject.SetActive(false);
            }
        }
        public void rewardCallback()
        {
            // Stores the unlock for the current pick in PlayerPrefs, then reruns dropDownChange so
            // the button shows the start text again.
            PlayerPrefs.SetInt("menpai"+comeFrom, 1);
            dropDownChange(comeFrom);
        }
        public void beginGame()
        {
            int needReward = PlayerPrefs.GetInt("menpai" + comeFrom);
            if (comeFrom > 1 && needReward == 0)
            {
                // reward
                Example sdk = Singleton<GlobalUiMgr>.Instance.mainJs.transform.GetComponent<Example>();
                sdk.ShowRewardAd(1);
            } else
            {
                InputField input = transform.Find("InputField").GetComponent<InputField>();
                string curInput = input.text;
                if (curInput == "")
                {
                    Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("请输入门派名字");
                    return;
                }
                Singleton<GlobalDataMgr>.Instance.initData();
                Singleton<GlobalStoreMgr>.Instance.initSelf();

                // The chosen sect goes first and the rest keep array order: picking 2 gives sects
                // 2, 0, 1, 3 to 7, which become gang ids 1 to 8.
                string[] comeFroms = { "幻岛", "无忧谷", "血煞殿", "幽冥府", "丹鼎阁", "器宗", "迦蓝", "五行门" };
                string hisGang = comeFroms[comeFrom];
                List<string> gangNames = new List<string>();
                gangNames.Add(hisGang);
                foreach (string com in comeFroms)
                {
                    if (com == hisGang) continue;
                    gangNames.Add(com);
                }


                // Each gang gets one Role as master with the same id; only role 1, in the chosen
                // sect's gang, starts with Relate 100.
                for (int idx = 0; idx < 8; idx++)
                {
                    Gangs gang = new Gangs();
                    gang.pupils = new List<int>();
                    gang.id = idx + 1;
                    gang.name = gangNames[idx];
                    gang.comeFrom = gang.name;
                    Singleton<GlobalDataMgr>.Instance.gangs.Add(gang.id, gang);
                    Role man = new Role();
                    man.initData();
                    man.id = idx + 1;
                    if (man.id == 1) man.Relate = 100;
                    gang.join(man);
                    gang.master = man.id;
                    gang.renMing(man, 9);
                    Singleton<GlobalDataMgr>.Instance.roleIndex.Add(man.id, man);
                }
                // Gang 1 takes the typed name; gang 0 and gang -1, added after, start with empty
                // pupil lists and gang -1 also carries the typed name.
                Singleton<GlobalDataMgr>.Instance.gangs[1].name = curInput;
                Gangs noneGang = new Gangs();
                noneGang.pupils = new List<int>();
                noneGang.id = 0;
                noneGang.name = "散修";
                Singleton<GlobalDataMgr>.Instance.gangs.Add(noneGang.id, noneGang);
                Gangs playerGang = new Gangs();
                playerGang.pupils = new List<int>();
                playerGang.id = -1;
                playerGang.name = curInput;
                Singleton<GlobalDataMgr>.Instance.gangs.Add(playerGang.id, playerGang);
                input.text = "";
                Singleton<GlobalUiMgr>.Instance.changeTimeStatus(1);
                gameObject.SetActive(false);

            }

        }
    }

}
