/// <summary>
/// Holds one battle log entry: both units, the message, each side's health as a number and display
/// text, and each side's status afterwards.
/// </summary>
public class BattleHistoryLog
{
    public UnitQuick player;
    public UnitQuick enemy;
    public string log;
    public float    playerHpPer;
    public string   playerHpStr;
    public float    enemyHpPer;
    public string   enemyHpStr;
    public string playerAfterStatus;
    public string enemyAfterStatus;

    /// <summary>
    /// Copies each argument into its same-named field without checks, so nulls are stored as given.
    /// </summary>
    public BattleHistoryLog(UnitQuick player,UnitQuick enemy,string log,float playerHpPer,string playerHpStr,float enemyHpPer,string enemyHpStr,string playerAfterStatus,string enemyAfterStatus){
        this.player = player;
        this.enemy = enemy;
        this.log = log;
        this.playerHpPer = playerHpPer;
        this.playerHpStr = playerHpStr;
        this.enemyHpPer = enemyHpPer;
        this.enemyHpStr = enemyHpStr;
        this.playerAfterStatus = playerAfterStatus;
        this.enemyAfterStatus = enemyAfterStatus;
    }
}
