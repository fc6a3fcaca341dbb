using System;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class Probe : MonoBehaviour
{
    public int starts, fixedUpdates, updates;
    public Probe other;
    public Text label;
    void Start() => starts++;
    void FixedUpdate() => fixedUpdates++;
    void Update()
    {
        updates++;
        if (label != null && label.text == "throw") throw new InvalidOperationException("boom");
    }
    public void Say(string text) => label.text = text;
    public void Count(float value) => label.text = "value " + value;
}

/// <summary>The engine stand-in's rules that the game relies on.</summary>
public class EngineTests
{
    public EngineTests() => Game.Start();

    [Fact]
    public void Frames_start_once_update_active_objects_log_exceptions_and_destroy_at_the_end()
    {
        int mark = Game.Log.ToString().Length;
        var list = new GameObject("list").transform;
        var a = new GameObject("a").AddComponent<Probe>();
        a.transform.SetParent(list);
        var b = new GameObject("b").AddComponent<Probe>();
        b.label = b.gameObject.AddComponent<Text>();
        b.label.text = "throw";
        var c = new GameObject("c").AddComponent<Probe>();
        c.gameObject.SetActive(false);
        Game.Run("wait 0.04");
        Assert.Equal((1, 2, 2), (a.starts, a.fixedUpdates, a.updates));
        Assert.Equal(2, b.updates);
        Assert.Contains("System.InvalidOperationException: boom", Game.LogSince(mark));
        Assert.Equal(0, c.starts);

        c.gameObject.SetActive(true);
        Object.Destroy(a.gameObject);
        Assert.Equal(1, list.childCount);
        Game.Run("wait 0.04");
        Assert.Equal((1, 2), (c.starts, c.updates));
        Assert.Equal((3, 0), (a.updates, list.childCount));
        b.label.text = "";
        foreach (var go in new[] { list.gameObject, b.gameObject, c.gameObject }) Object.Destroy(go);
    }

    [Fact]
    public void Instantiate_points_inner_references_at_the_copies()
    {
        var root = new GameObject("row");
        var probe = root.AddComponent<Probe>();
        var child = new GameObject("label");
        child.transform.SetParent(root.transform);
        probe.label = child.AddComponent<Text>();
        var outside = new GameObject("outside").AddComponent<Probe>();
        probe.other = outside;
        var button = root.AddComponent<Button>();
        button.onClick.calls.Add(new PersistentCall { target = root, method = "Say", arg = "clicked" });

        var copy = Object.Instantiate(root);
        Assert.Equal("row(Clone)", copy.name);
        var copied = copy.GetComponent<Probe>();
        Assert.Same(copy.transform.Find("label").GetComponent<Text>(), copied.label);
        Assert.Same(outside, copied.other);
        copy.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(("clicked", ""), (copied.label.text, probe.label.text));
        foreach (var go in new[] { root, copy, outside.gameObject }) Object.Destroy(go);
    }

    [Fact]
    public void SetParent_to_the_same_parent_keeps_the_order()
    {
        var parent = new GameObject("parent").transform;
        var first = new GameObject("first").transform;
        var second = new GameObject("second").transform;
        first.SetParent(parent);
        second.SetParent(parent);
        first.SetParent(parent);
        Assert.Equal(new[] { "first", "second" }, parent.Cast<Transform>().Select(t => t.name));
        Assert.Same(second, parent.Find("second"));
        Object.Destroy(parent.gameObject);
    }

    [Fact]
    public void Events_pass_a_fixed_argument_or_their_value_and_fire_on_change()
    {
        var go = new GameObject("panel");
        var probe = go.AddComponent<Probe>();
        probe.label = go.AddComponent<Text>();
        var slider = go.AddComponent<Slider>();
        slider.onValueChanged.calls.Add(new PersistentCall { target = go, method = "Count" });
        slider.value = 0.5f;
        Assert.Equal("value 0.5", probe.label.text);
        probe.label.text = "";
        slider.value = 0.5f;
        slider.value = 7f;
        Assert.Equal(("value 1", 1f), (probe.label.text, slider.value));

        var dropdown = go.AddComponent<Dropdown>();
        dropdown.onValueChanged.calls.Add(new PersistentCall { target = go, method = "Count" });
        dropdown.value = 2;
        Assert.Equal(0, dropdown.value);
        dropdown.options.Add(new Dropdown.OptionData { text = "a" });
        dropdown.options.Add(new Dropdown.OptionData { text = "b" });
        dropdown.value = 5;
        Assert.Equal(("value 1", 1), (probe.label.text, dropdown.value));

        var toggle = go.AddComponent<Toggle>();
        toggle.onValueChanged.calls.Add(new PersistentCall { target = go, method = "SetActive" });
        toggle.isOn = true;
        toggle.isOn = false;
        Assert.False(go.activeSelf);
        Object.Destroy(go);
    }

    [Fact]
    public void Resources_load_each_asset_once_as_its_script_with_unity_defaults()
    {
        var pill = Resources.Load<Item>("Scriptable/Inventory/Item/聚灵丹");
        Assert.IsType<ConsumableItem>(pill);
        Assert.Equal(("聚灵丹", ItemTypes.Consumable, 30), (pill.name, pill.Type, pill.commonValue));
        Assert.Same(pill, GlobalStoreMgr.Instance.preloadDic["聚灵丹"]);
        Assert.Null(Resources.Load<Item>("Scriptable/Inventory/Item/none"));

        var sword = (EquipItem)Resources.Load<Item>("Scriptable/Inventory/Item/含光剑");
        Assert.NotNull(sword.StateRate);
        var skill = Resources.Load<RoleSkill>("Scriptable/Role/Skill/风卷残云");
        Assert.Same(Resources.Load<RoleSkill>("Scriptable/Role/Skill/风刃"), skill.attachSkills[0].skill);
        Assert.Equal((SkillTypes.伤害, SkillElement.风), (skill.type, skill.Element));
    }

    [Fact]
    public void A_views_counted_rows_refer_to_their_own_children()
    {
        var store = GlobalUiMgr.Instance.StorehouseJs;
        var rows = store.itemList.transform.Cast<Transform>().Select(t => t.GetComponent<ItemRow>()).ToList();
        Assert.Equal(40, rows.Count);
        Assert.All(rows, row => Assert.Same(row.transform.Find("name").GetComponent<Text>(), row.itemName));
    }

    [Fact]
    public void The_player_answers_bad_paths_and_commands()
    {
        Assert.Equal("no object at BasePanel/none", Game.Run("click BasePanel/none"));
        Assert.Equal("no button at BasePanel/Resources/date", Game.Run("click BasePanel/Resources/date"));
        Assert.StartsWith("unknown command fly", Game.Run("fly"));
        Assert.Equal(Game.Look("BasePanel/Menu/rank"), Game.Look("BasePanel/Menu/#0"));
        Assert.Equal("usage: wait SECONDS", Game.Run("wait soon"));
    }
}
