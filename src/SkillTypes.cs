/// <summary>
/// Only 被动 skills feed getUnitStatesRate; getSkillStatesRate ignores them.
/// </summary>
public enum SkillTypes
{
    伤害 = 0,
    回复 = 1,
    吸血 = 2,
    被动 = 3,
    无 = 4,
}
