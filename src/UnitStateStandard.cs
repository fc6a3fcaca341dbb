/// <summary>
/// Battle attribute codes, the same numbers as ObjectAttribute.getTypeName.
/// </summary>
public enum UnitStateStandard
{
    攻击 = 101,
    防御 = 102,
    初始CD = 301,
    回复 = 302,
    耐久 = 303,
    逆境 = 304,
    释放时间 = 305,
    技能CD = 306,
    混乱 = 308,
    吸血 = 310,
    反弹 = 311,
    反击 = 312,
    免伤 = 313,
    暴击 = 314,
    补刀 = 315,
    涅槃 = 316,
    诅咒 = 318,
}
