/// <summary>
/// How setSkillAttrUp combines an attribute with a value: 加 adds it, 乘 multiplies by it.
/// </summary>
public enum OperatorStr
{
    加 = 0,
    乘 = 1,
}
