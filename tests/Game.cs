using System;
using System.IO;
using Player;
using Xunit;

// The game's singletons live for the whole process, so the tests share one started game and run
// one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The one game the tests drive through the player's command layer.</summary>
public static class Game
{
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "xiuxian-tests-" + Guid.NewGuid().ToString("N"));
    public static readonly StringWriter Log = new StringWriter();
    public static readonly Commands Player;
    /// <summary>The Welcome view as the first frame showed it, before any save existed.</summary>
    public static readonly string FirstWelcome;

    static Game()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        Console.SetError(Log);
        Player = Commands.Load("Main");
        FirstWelcome = Player.Run("look Welcome(Clone)");
    }

    /// <summary>Loads the game, once, for tests that read its data before driving it.</summary>
    public static void Start() { }

    public static string Run(string line) => Player.Run(line);

    public static string Look(string path) => Player.Run("look " + path);

    /// <summary>Back to the Welcome view and into a new game, as a player starts one.</summary>
    public static void NewGame(string name = "青云门")
    {
        Run("click BasePanel/Menu/clear");
        Run("wait 0.02");
        Run("pick Welcome(Clone)/Dropdown 0");
        Run("type Welcome(Clone)/InputField " + name);
        Run("click Welcome(Clone)/go");
    }

    /// <summary>A new disciple of the player's sect (or of the sect named), accepted as
    /// Pupils.showNew accepts one.</summary>
    public static Role AddDisciple(int gang = 1)
    {
        var r = new Role();
        r.initData();
        GlobalDataMgr.Instance.setRoleId(r);
        GlobalDataMgr.Instance.gangs[gang].join(r);
        return r;
    }

    public static int Stones
    {
        get => GlobalDataMgr.Instance.commonInt["lingShi"];
        set => GlobalDataMgr.Instance.commonInt["lingShi"] = value;
    }

    /// <summary>Opens a building's tab; the tab shown last has its button disabled, so another
    /// tab is opened first.</summary>
    public static void Building(int tab)
    {
        Run("click BasePanel/build/BtnGroup/Button" + (tab == 1 ? 2 : 1));
        Run("click BasePanel/build/BtnGroup/Button" + tab);
    }

    /// <summary>The path of the role's row in a Pupils view's list as last drawn.</summary>
    public static string Row(string view, Role r) =>
        view + "/scroll/Viewport/Content/#" + GlobalDataMgr.Instance.tempRoleList.IndexOf(r);

    public static string Info => Look("BasePanel/InfoScroll");

    /// <summary>The log written since the mark, for checking that no exception was logged.</summary>
    public static string LogSince(int mark) => Log.ToString().Substring(mark);
}
