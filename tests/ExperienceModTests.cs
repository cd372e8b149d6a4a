using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using ValheimDynamicExperience;
using Xunit;

// One class, so that the tests run in turn: the capture is shared state.
public class ExperienceModTests
{
    private static readonly string LoadLog;

    // Loads the plugin once per run, as the loader does.
    static ExperienceModTests()
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        new GameObject("BepInEx_Manager").AddComponent<ExperienceMod>();
        Console.SetOut(console);
        LoadLog = log.ToString();
    }

    private readonly Character player = Spawn("Player", 1, Character.Faction.Players);

    public ExperienceModTests()
    {
        BaseAI.BaseAIInstances.Clear();
        Raise(Skills.SkillType.Swords);
    }

    private static Character Spawn(string name, int level, Character.Faction faction = Character.Faction.Monsters, float x = 0f)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, 0f, 0f);
        Character character = go.AddComponent<Character>();
        character.m_level = level;
        character.m_faction = faction;
        return character;
    }

    private static float Raise(Skills.SkillType type)
    {
        Skills.Skill skill = new Skills.Skill { m_info = new Skills.SkillDef { m_skill = type } };
        skill.Raise(1f);
        return skill.m_progress;
    }

    private static void CatchFish(string name, int quality)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<ItemDrop>().m_itemData.m_quality = quality;
        go.AddComponent<Fish>().GetStaminaUse();
    }

    [Fact]
    public void Load_AppliesEveryPatchAndLogs()
    {
        Assert.Contains("Dynamic Experience Mod loaded!", LoadLog);
        Assert.Equal(5, Harmony.GetAllPatchedMethods().Count());
    }

    [Fact]
    public void Damage_CapturesTierAndLevel()
    {
        Spawn("Troll(Clone)", 2).Damage(10f);
        Assert.Equal(1.95, Raise(Skills.SkillType.Swords), 3);
    }

    [Fact]
    public void Stealth_CapturesEnemyInRange()
    {
        Spawn("Wolf(Clone)", 3, x: 10f).gameObject.AddComponent<BaseAI>();
        Assert.True(BaseAI.InStealthRange(player));
        Assert.Equal(3.2, Raise(Skills.SkillType.Sneak), 3);
    }

    [Fact]
    public void Attack_OnPlayerCapturesAttacker()
    {
        Spawn("Draugr(Clone)", 2).gameObject.AddComponent<MonsterAI>().Attack(player);
        Assert.Equal(1.95, Raise(Skills.SkillType.Swords), 3);
    }

    [Fact]
    public void Fish_CapturesTierWithQualityAsLevel()
    {
        CatchFish("Fish7(Clone)", 3);
        Assert.Equal(4.0, Raise(Skills.SkillType.Fishing), 3);
    }

    [Fact]
    public void Raise_DodgeKeepsCaptureOtherSkillsReset()
    {
        Spawn("Troll(Clone)", 2).Damage(10f);
        Assert.Equal(1.95, Raise(Skills.SkillType.Dodge), 3);
        Assert.Equal(1.95, Raise(Skills.SkillType.Dodge), 3);
        Assert.Equal(1.95, Raise(Skills.SkillType.Swords), 3);
        Assert.Equal(1.0, Raise(Skills.SkillType.Swords), 3);
    }

    [Fact]
    public void Unlisted_CountsAsTierOne()
    {
        Spawn("Stranger(Clone)", 3).Damage(10f);
        Assert.Equal(2.0, Raise(Skills.SkillType.Swords), 3);
        Spawn("Stranger", 2).gameObject.AddComponent<MonsterAI>().Attack(player);
        Assert.Equal(1.5, Raise(Skills.SkillType.Swords), 3);
        CatchFish("Carp", 3);
        Assert.Equal(2.0, Raise(Skills.SkillType.Fishing), 3);
    }

    [Fact]
    public void Stealth_FalseCheckCapturesNothing()
    {
        Spawn("Troll", 2, x: 40f).gameObject.AddComponent<BaseAI>().m_viewRange = 30f;
        Assert.False(BaseAI.InStealthRange(player));
        Assert.Equal(1.0, Raise(Skills.SkillType.Sneak), 3);
    }

    [Fact]
    public void Stealth_SkipsFarFriendlyAndUnlistedThenTakesFirstMatch()
    {
        Spawn("Lox", 2, x: 60f).gameObject.AddComponent<BaseAI>().m_viewRange = 100f;
        Spawn("Troll", 2, Character.Faction.Players).gameObject.AddComponent<BaseAI>();
        Spawn("Stranger", 2).gameObject.AddComponent<BaseAI>();
        Spawn("Greydwarf", 3).gameObject.AddComponent<BaseAI>();
        Spawn("Lox", 2).gameObject.AddComponent<BaseAI>();
        Assert.True(BaseAI.InStealthRange(player));
        Assert.Equal(2.2, Raise(Skills.SkillType.Sneak), 3);
    }

    [Fact]
    public void Attack_OnNonPlayerCapturesNothing()
    {
        Spawn("Troll", 2).gameObject.AddComponent<MonsterAI>().Attack(Spawn("Greydwarf", 1));
        Assert.Equal(1.0, Raise(Skills.SkillType.Swords), 3);
    }
}
