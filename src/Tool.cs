/*
 * Builds a random name by joining one surname, which may be one or two characters, with one or two
 * given-name characters taken from the pool that matches the gender.
 */
using UnityEngine;

public class Tool : Singleton<Tool>
{
    private string[] surnames = { "李", "王", "张", "刘", "陈", "杨", "赵", "黄", "周", "吴", "徐", "孙", "马", "朱", "胡", "林", "郭", "何", "高", "罗", "郑", "梁", "谢", "宋", "唐", "韩", "冯", "萧", "叶", "沈", "欧阳", "上官", "司马", "慕容", "独孤", "南宫" };
    private string[] maleNames = { "云", "风", "天", "龙", "剑", "尘", "宇", "轩", "浩", "然", "峰", "霄", "逸", "辰", "玄", "青", "阳", "凌", "啸", "岳" };
    private string[] femaleNames = { "雪", "月", "灵", "瑶", "婉", "清", "雨", "霜", "蝶", "芸", "兰", "琳", "仙", "紫", "璃", "烟", "梦", "晴", "若", "嫣" };

    /// <summary>
    /// A surname and a one- or two-character given name; gender 1 is male, anything else female.
    /// </summary>
    public string getRandName(int gender)
    {
        string[] names = gender == 1 ? maleNames : femaleNames;
        string name = surnames[Random.Range(0, surnames.Length)] + names[Random.Range(0, names.Length)];
        // Random.Range(0, 2) gives 0 or 1, so about half the names get a second given character; a
        // surname such as 欧阳 plus two given characters makes a four-character name.
        if (Random.Range(0, 2) == 1)
        {
            name += names[Random.Range(0, names.Length)];
        }
        return name;
    }
}
