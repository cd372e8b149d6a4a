// Does the loader's and the game's part: loads the plugin, then plays each job once.
using System;
using UnityEngine;
using ValheimDynamicExperience;

new GameObject("BepInEx_Manager").AddComponent<ExperienceMod>();

Character player = new GameObject("Player").AddComponent<Character>();
player.m_faction = Character.Faction.Players;

void Raise(Skills.SkillType type, string what)
{
    Skills.Skill skill = new Skills.Skill { m_info = new Skills.SkillDef { m_skill = type } };
    skill.Raise(1f);
    Console.WriteLine($"{what}: {type} +{skill.m_progress}");
}

Character troll = new GameObject("Troll(Clone)").AddComponent<Character>();
troll.m_level = 2;
troll.Damage(10f);
Raise(Skills.SkillType.Swords, "Player hits a level 2 Troll");

GameObject wolf = new GameObject("Wolf(Clone)");
wolf.transform.position = new Vector3(20f, 0f, 0f);
wolf.AddComponent<Character>().m_level = 3;
wolf.AddComponent<BaseAI>();
BaseAI.InStealthRange(player);
Raise(Skills.SkillType.Sneak, "A level 3 Wolf sees the player sneaking");

GameObject draugr = new GameObject("Draugr(Clone)");
draugr.AddComponent<Character>().m_level = 2;
draugr.AddComponent<MonsterAI>().Attack(player);
Raise(Skills.SkillType.Dodge, "A level 2 Draugr attacks, the player dodges");
Raise(Skills.SkillType.Dodge, "The player dodges again");

GameObject fish = new GameObject("Fish7(Clone)");
fish.AddComponent<ItemDrop>().m_itemData.m_quality = 3;
fish.AddComponent<Fish>().GetStaminaUse();
Raise(Skills.SkillType.Fishing, "The player catches a quality 3 Fish7");

Raise(Skills.SkillType.Swords, "A plain raise after the reset");
