/// <summary>
/// Skill elements with explicit values, from 无 at 0 up to 雷 at 5.
/// </summary>
public enum SkillElement
{
    无 = 0,
    土 = 1,
    风 = 2,
    水 = 3,
    火 = 4,
    雷 = 5,
}
