// Stand-in for the game: only the members that the plugin, the example and the tests call.
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour
{
    public enum Faction { Players, Monsters }

    // Decides who is a player and who is whose enemy.
    public Faction m_faction = Faction.Monsters;
    public int m_level = 1;
    public float m_health = 100f;

    public void Damage(float damage)
    {
        m_health -= damage;
    }

    public int GetLevel()
    {
        return m_level;
    }

    public bool IsPlayer()
    {
        return m_faction == Faction.Players;
    }
}

public class BaseAI : MonoBehaviour
{
    public static List<BaseAI> BaseAIInstances = new List<BaseAI>();
    public float m_viewRange = 50f;
    private Character m_character;

    protected void Awake()
    {
        m_character = GetComponent<Character>();
        BaseAIInstances.Add(this);
    }

    public bool IsEnemy(Character other)
    {
        return other.m_faction != m_character.m_faction;
    }

    // True when some AI that counts me as an enemy has me within its view range.
    public static bool InStealthRange(Character me)
    {
        return BaseAIInstances.Exists(ai => ai.IsEnemy(me)
            && Vector3.Distance(ai.transform.position, me.transform.position) <= ai.m_viewRange);
    }
}

public class MonsterAI : BaseAI
{
    public bool Attack(Character target)
    {
        return DoAttack(target);
    }

    // Deals no damage: the attack only goes ahead against an enemy.
    private bool DoAttack(Character target)
    {
        return IsEnemy(target);
    }
}

public class ItemDrop : MonoBehaviour
{
    public class ItemData
    {
        public int m_quality = 1;
    }

    public ItemData m_itemData = new ItemData();
}

public class Fish : MonoBehaviour
{
    public float m_staminaUse = 1f;
    private ItemDrop m_itemDrop;

    private void Awake()
    {
        m_itemDrop = GetComponent<ItemDrop>();
    }

    public float GetStaminaUse()
    {
        return m_staminaUse;
    }
}

public class Skills
{
    public enum SkillType { Swords, Sneak, Dodge, Fishing }

    public class SkillDef
    {
        public SkillType m_skill;
    }

    public class Skill
    {
        public SkillDef m_info;
        // The skill's progress: each raise adds its factor.
        public float m_progress;

        public void Raise(float factor)
        {
            m_progress += factor;
        }
    }
}
