/*
 * Shows a unit's name, level and health on UI widgets; SetHUD fills every field, while setHP
 * changes only the health slider's value.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleHud : MonoBehaviour
{
    public Text nameText;
    public Text levelText;
    public Slider hpSlider;
    public void SetHUD(Unit unit)
    {
        nameText.text = unit.unitName;
        levelText.text = "境界：" + unit.unitLevel;
        hpSlider.maxValue = unit.maxHP;
        hpSlider.value = unit.currentHP;
    }
    public void setHP(int hp)
    {
        hpSlider.value = hp;
    }
}
