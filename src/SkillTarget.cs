/// <summary>
/// BattleLogic treats 自身 skills as never evaded and skips unit state rates for them.
/// </summary>
public enum SkillTarget
{
    敌方 = 0,
    自身 = 1,
}
