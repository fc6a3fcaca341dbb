/*
 * Runs the Battle duel view through Commands.Load and checks its HUD log lines and HP bars. It
 * also tests standalone UI components on their own: outline mesh modifiers working on a
 * VertexHelper, BetterCardRotation choosing a card face, and BattleHud. Objects are destroyed at
 * the end, and a short wait lets Unity carry out the deferred destruction.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The duel view and the components made for views the project does not hold.</summary>
public class ViewTests
{
    public ViewTests() => Game.Start();

    [Fact]
    public void The_duel_view_runs_skills_by_cast_time()
    {
        int mark = Game.Log.ToString().Length;
        // Loading the view starts the duel, so the first exchange is already in the log.
        var duel = Commands.Load("Battle");
        // Both open with 攻击 (cast time 3); the tie casts both, the enemy's 55 against def 20
        // giving (55*55-55)/(20+55) = 39.
        Assert.Contains("[HUD] Player -39", Game.LogSince(mark));
        var skills = new HashSet<string>();
        for (int i = 0; i < 10; i++)
        {
            // Ten one-second waits sample the player's SkillText; more than one distinct text
            // shows the chosen skill changes.
            duel.Run("wait 1");
            skills.Add(duel.Run("look Player/SkillText"));
        }
        // The Unit components are fetched before the root is destroyed. The 0.02 s wait lets
        // Object.Destroy, which is deferred to the end of the frame, take effect.
        var player = duel.root.transform.Find("Player").GetComponent<Unit>();
        var enemy = duel.root.transform.Find("Enemy").GetComponent<Unit>();
        Object.Destroy(duel.root);
        Game.Run("wait 0.02");

        Assert.True(player.Hp.fillAmount < 1 && enemy.Hp.fillAmount < 1);
        // The player's bar must equal currentHP divided by maxHP exactly.
        Assert.Equal((float)player.currentHP / player.maxHP, player.Hp.fillAmount);
        Assert.True(skills.Count > 1);
        // 攻击 is atk1*1: 60 against def 22 gives (60*60-60)/(22+60) = 43.
        Assert.Contains("[HUD] Enemy -43", Game.LogSince(mark));
        Assert.Contains("[HUD] Player -", Game.LogSince(mark));
    }

    /// <summary>
    /// Six vertices at (i, i, 0) make two triangles, a stand-alone quad to outline.
    /// </summary>
    static List<UIVertex> Quad() => Enumerable.Range(0, 6).Select(i => new UIVertex { position = new Vector3(i, i, 0), color = Color.white }).ToList();

    static List<UIVertex> Outlined<T>() where T : ModifiedShadow
    {
        var go = new GameObject("label");
        // A Text graphic is added first, since the mesh effect is attached to a UI graphic.
        go.AddComponent<Text>();
        var outline = go.AddComponent<T>();
        var vh = new VertexHelper();
        vh.AddUIVertexTriangleStream(Quad());
        outline.ModifyMesh(vh);
        Object.Destroy(go);
        var verts = new List<UIVertex>();
        vh.GetUIVertexStream(verts);
        return verts;
    }

    [Fact]
    public void Outlines_add_shadow_copies_before_the_text()
    {
        var verts = Outlined<Outline8>();
        // 54 is 9 times 6: eight half-alpha copies (48 vertices) come first, and the original six
        // vertices come last.
        Assert.Equal(54, verts.Count);
        Assert.Equal(Quad().Select(v => v.position.x), verts.Skip(48).Select(v => v.position.x));
        Assert.All(verts.Take(48), v => Assert.Equal(0.5f, v.color.a));
        // The first copy is shifted by (-1, -1) times effectDistance (1, -1).
        Assert.Equal((-1f, 1f), (verts[0].position.x, verts[0].position.y));

        // 66 is 11 times 6, so CircleOutline adds ten copies before the original.
        Assert.Equal(66, Outlined<CircleOutline>().Count);
    }

    [Fact]
    public void Card_shows_its_back_while_its_collider_blocks_the_view()
    {
        var camera = new GameObject("camera").AddComponent<Camera>();
        // The camera sits at z -10 and the face point at z 1. The box at the origin lies between
        // them; at z 3 it lies beyond the face point.
        camera.transform.position = new Vector3(0, 0, -10);
        var card = new GameObject("card");
        var rotation = card.AddComponent<BetterCardRotation>();
        rotation.CardFront = (RectTransform)new GameObject("front").transform;
        rotation.CardBack = (RectTransform)new GameObject("back").transform;
        rotation.targetFacePoint = new GameObject("face").transform;
        rotation.targetFacePoint.position = new Vector3(0, 0, 1);
        var box = new GameObject("box");
        rotation.col = box.AddComponent<Collider>();

        Game.Run("wait 0.02");
        // Results are stored and asserted only after cleanup, so a failing check still leaves no
        // objects behind.
        bool backWhenBlocked = rotation.CardBack.gameObject.activeSelf && !rotation.CardFront.gameObject.activeSelf;
        // Behind the face point the box is past the end of the ray.
        box.transform.position = new Vector3(0, 0, 3);
        Game.Run("wait 0.02");
        bool frontWhenClear = rotation.CardFront.gameObject.activeSelf && !rotation.CardBack.gameObject.activeSelf;
        foreach (var go in new[] { camera.gameObject, card, box, rotation.CardFront.gameObject, rotation.CardBack.gameObject, rotation.targetFacePoint.gameObject })
            Object.Destroy(go);
        Game.Run("wait 0.02");

        Assert.True(backWhenBlocked);
        Assert.True(frontWhenClear);
    }

    [Fact]
    public void Battle_hud_shows_a_unit()
    {
        var go = new GameObject("hud");
        var hud = go.AddComponent<BattleHud>();
        // The level text gets its own GameObject, because Unity allows only one Graphic component
        // per GameObject and the name Text already occupies "hud".
        hud.nameText = go.AddComponent<Text>();
        hud.levelText = new GameObject("level").AddComponent<Text>();
        hud.hpSlider = go.AddComponent<Slider>();
        var unit = go.AddComponent<Unit>();
        unit.unitName = "青云子";
        unit.unitLevel = 4;
        unit.maxHP = 600;
        unit.currentHP = 450;
        hud.SetHUD(unit);
        // The level appears as "境界：" plus the number. The slider takes maxHP as its maximum and
        // currentHP as its value.
        Assert.Equal(("青云子", "境界：4", 600f, 450f), (hud.nameText.text, hud.levelText.text, hud.hpSlider.maxValue, hud.hpSlider.value));
        hud.setHP(100);
        Assert.Equal(100f, hud.hpSlider.value);
        Object.Destroy(go);
        Object.Destroy(hud.levelText.gameObject);
    }
}
