/*
 * Scales skill experience gains by the creature or fish most recently involved with the player.
 * Several Harmony patches write a tier and level into one shared static slot when a character is
 * damaged, when a stealth range check succeeds, when a monster attacks the player, or when a
 * fish's stamina use is read. The patch on Skill.Raise multiplies the raise factor by that tier's
 * multiplier and a level term, then resets the slot to tier 1, level 1 unless the skill is Dodge.
 * Whichever capture ran last before a raise decides its multiplier.
 */
using BepInEx;
using HarmonyLib;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValheimDynamicExperience
{
    [BepInPlugin("com.ExperienceMod", "Experience Mod", "1.0.0")]
    [BepInProcess("valheim.exe")]
    public class ExperienceMod : BaseUnityPlugin
    {
        /// <summary>
        /// PatchAll in Awake applies every nested HarmonyPatch class in this assembly under this
        /// id.
        /// </summary>
        private readonly Harmony harmony = new Harmony("com.ExperienceMod");

        /// <summary>
        /// Every tier stored in Enemy.Tier must be a key here, because the Raise prefix indexes
        /// this dictionary directly; all tiers in EnemyTiers and the fallback of 1 fall within 1 to
        /// 9.
        /// </summary>
        private static readonly Dictionary<int, float> TierMultipliers = new Dictionary<int, float>()
        {
            { 1, 1.0f },
            { 2, 1.1f },
            { 3, 1.3f },
            { 4, 1.6f },
            { 5, 2.0f },
            { 6, 2.5f },
            { 7, 3.2f },
            { 8, 3.5f },
            { 9, 4.0f }
        };

        /// <summary>
        /// Keys are prefab names with the "(Clone)" suffix removed. Three of the capture patches
        /// fall back to tier 1 for an unlisted name, while the stealth patch skips unlisted
        /// creatures entirely.
        /// </summary>
        private static readonly Dictionary<string, int> EnemyTiers = new Dictionary<string, int>
        {
            { "Eikthyr", 2 },
            { "gd_king", 3 },
            { "Bonemass", 4 },
            { "Dragon", 5 },
            { "GoblinKing", 6 },
            { "SeekerQueen", 7 },
            { "Fader", 8 },

            { "FrozenKing", 9 },
            { "FrozenKing_p3", 9 },
            { "Tendril", 9 },

            { "Aspect_Eikthyr", 9 },
            { "Aspect_Elder", 9 },
            { "Aspect_Bonemass", 9 },
            { "Aspect_Moder", 9 },
            { "Aspect_Yagluth", 9 },
            { "Aspect_SeekerQueen", 9 },
            { "Aspect_Fader", 9 },

            { "BogWitchKvastur", 4 },
            { "Charred_Melee_Dyrnwyn", 8 },
            { "GoblinBruteBros", 7 },
            { "GoblinShaman_Hildir", 7 },
            { "GoblinBrute_Hildir", 7 },
            { "Fenring_Cultist_Hildir", 6 },
            { "Skeleton_Hildir", 5 },

            { "Deer", 1 },
            { "Boar", 1 },
            { "Neck", 1 },
            { "Greyling", 1 },

            { "Greydwarf", 2 },
            { "Bjorn", 3 },
            { "Greydwarf_Elite", 2 },
            { "Greydwarf_Shaman", 2 },

            { "Fenring", 4 },
            { "Fenring_Cultist", 4 },
            { "Ulv", 4 },

            { "Bat", 2 },
            { "TentaRoot", 2 },
            { "Skeleton", 2 },
            { "Skeleton_Swamps", 3 },
            { "Skeleton_Swamps_noarcher", 3 },
            { "Skeleton_Poison", 3 },
            { "Skeleton_Mountains_noarcher", 3 },
            { "Ghost", 2 },

            { "Draugr", 3 },
            { "Draugr_Elite", 3 },
            { "Goblin", 5 },
            { "GoblinShaman", 5 },
            { "GoblinBrute", 5 },
            { "Troll", 3 },
            { "Unbjorn", 5 },
            { "Surtling", 3 },
            { "Blob", 3 },
            { "BlobElite", 3 },
            { "BlobTar", 5 },
            { "Leech", 3 },
            { "Leech_cave", 3 },
            { "Writhan", 4 },
            { "Lox", 5 },
            { "Deathsquito", 5 },
            { "Wraith", 3 },

            { "StoneGolem", 4 },
            { "Hatchling", 4 },
            { "Wolf", 4 },

            { "Serpent", 3 },
            { "Abomination", 3 },

            { "Seeker", 6 },
            { "SeekerBrute", 6 },
            { "SeekerBrood", 5 },
            { "Dverger", 6 },
            { "DvergerMage", 6 },
            { "Gjall", 6 },
            { "Hare", 5 },
            { "Tick", 6 },

            { "BonemawSerpent", 7 },
            { "FallenValkyrie", 7 },
            { "Morgen_NonSleeping", 7 },
            { "Morgen", 7 },

            // Ashlands
            { "Asksvin", 7 },
            { "Volture", 7 },
            { "Charred_Twitcher", 7 },
            { "Charred_Archer", 7 },
            { "Charred_Melee", 7 },
            { "Charred_Mage", 7 },
            { "BlobLava", 7 },
            { "DvergerAshlands", 7 },

            // Deep north
            { "Elaking", 8 },
            { "ElakingLantern", 8 },
            { "JotunWarrior", 8 },
            { "JotunWarriorDualWield", 8 },
            { "JotunWitch", 8 },
            { "Barka", 8 },
            { "Moose", 8 },
            { "GoblinDeepNorth", 8 },
            { "DvergerDeepNorth", 8 },
            { "BlobMorkBig", 8 },
            { "BlobMork", 8 },
            { "BlobMorkMini", 8 },
            { "FallenWarrior", 8 },
            { "TrollFrost", 9 },
            { "Greydwarf_Frozen", 6 },
            { "Greydwarf_Shaman_Frozen", 6 },
            { "Skeleton_DeepNorth", 6 },

            // Fish
            { "Fish1", 1 },
            { "Fish2", 1 },
            { "Fish3", 3 },
            { "Fish4_cave", 4 },
            { "Fish5", 2 },
            { "Fish6", 3 },
            { "Fish7", 5 },
            { "Fish8", 3 },
            { "Fish9", 6 },
            { "Fish12", 6 },
            { "Fish10", 8 },
            { "Fish11", 7 }
        };

        /// <summary>
        /// A single static slot shared by all patches, so each capture overwrites the previous one;
        /// the defaults of tier 1 and level 1 leave the factor unchanged.
        /// </summary>
        private static class Enemy
        {
            public static int Tier = 1;
            public static float Level = 1.0f;
        }

        private void Awake()
        {
            harmony.PatchAll();
            Logger.LogInfo("Dynamic Experience Mod loaded!");
        }

        // When a character is damaged, remember its tier and level for the next skill raise
        [HarmonyPatch(typeof(Character), nameof(Character.Damage))]
        private static class GetHitEnemyTier
        {
            private static void Postfix(Character __instance)
            {
                // Spawned instances carry a "(Clone)" suffix, e.g. "Troll(Clone)" becomes "Troll"
                // and maps to tier 3.
                string name = __instance.gameObject.name.Replace("(Clone)", "").Trim();
                // This runs for any damaged character, so damage to something not listed resets
                // the tier to 1.
                Enemy.Tier = EnemyTiers.TryGetValue(name, out int tier) ? tier : 1;
                Enemy.Level = __instance.GetLevel();
            }
        }

        // Capture a hostile creature near the character when the stealth range check succeeds
        [HarmonyPatch(typeof(BaseAI), nameof(BaseAI.InStealthRange))]
        private static class CaptureEnemyTier
        {
            private static void Postfix(Character me, bool __result)
            {
                // Nothing is captured when the stealth check returned false.
                if (!__result) return;
                // The loop keeps the first qualifying creature in instance order, not the nearest
                // one.
                foreach (BaseAI bai in BaseAI.BaseAIInstances)
                {
                    // only interested in creatures that consider this entity (player) an enemy
                    if (!bai.IsEnemy(me)) continue;

                    // skip creatures farther than 50 units from this character
                    float dist = Vector3.Distance(me.transform.position, bai.transform.position);
                    // Creatures more than 50 units away are ignored.
                    if (dist > 50f) continue;

                    // The AI's character is held in a non-public field, so it is read through
                    // Traverse by name.
                    Character detecting = Traverse.Create(bai).Field("m_character").GetValue<Character>();
                    string name = detecting.gameObject.name.Replace("(Clone)", "").Trim();
                    if (EnemyTiers.TryGetValue(name, out int tier))
                    {
                        Enemy.Tier = tier;
                        Enemy.Level = detecting.GetLevel();
                        // Stopping here keeps the first listed hostile within range; unlisted
                        // hostiles do not stop the search.
                        break;
                    }
                }
            }
        }

        // Capture attacker at the moment their attack is triggered
        [HarmonyPatch(typeof(MonsterAI), "DoAttack")]
        private static class CaptureAttackerTier
        {
            private static void Prefix(Character target, Character ___m_character)
            {
                if (target == null || ___m_character == null) return;
                // Only attacks aimed at a player update the slot; monster-on-monster attacks are
                // ignored.
                if (!target.IsPlayer()) return;
                string name = ___m_character.gameObject.name.Replace("(Clone)", "").Trim();
                Enemy.Tier = EnemyTiers.TryGetValue(name, out int tier) ? tier : 1;
                Enemy.Level = ___m_character.GetLevel();
            }
        }

        // For fish, use the item quality as level
        [HarmonyPatch(typeof(Fish), nameof(Fish.GetStaminaUse))]
        private static class GetFishTier
        {
            private static void Prefix(Fish __instance, ItemDrop ___m_itemDrop)
            {
                string name = __instance.gameObject.name.Replace("(Clone)", "").Trim();
                // Fish use item quality as level, e.g. quality 3 gives a level term of 1 + (3 - 1)
                // / 2 = 2.
                Enemy.Level = ___m_itemDrop.m_itemData.m_quality;
                Enemy.Tier = EnemyTiers.TryGetValue(name, out int tier) ? tier : 1;
            }
        }

        // Apply tier and level multiplier, then reset the captured enemy unless the skill is Dodge
        [HarmonyPatch(typeof(Skills.Skill), nameof(Skills.Skill.Raise))]
        private static class ResetTierMultiplier
        {
            private static void Prefix(ref float factor)
            {
                // The level term adds half a step per level above 1. Example: a Troll (tier 3,
                // multiplier 1.3) at level 2 gives 1.3 * (1 + 1/2) = 1.95, so a factor of 1
                // becomes 1.95; at tier 1, level 1 the factor stays as it was.
                factor *= TierMultipliers[Enemy.Tier] * (1f + (Enemy.Level - 1f) / 2f);
                // The scaled factor is written to the Unity log on every raise.
                Debug.Log(factor);
            }

            private static void Postfix(Skills.SkillDef ___m_info)
            {
                // A Dodge raise leaves the captured enemy in place, so later raises keep the same
                // multiplier until another skill's raise resets it or a new capture overwrites it.
                if (___m_info.m_skill == Skills.SkillType.Dodge) return;
                Enemy.Tier = 1;
                Enemy.Level = 1;
            }
        }
    }
}
