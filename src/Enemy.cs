/*
 * Holds an enemy's stats, skills and status triggers. SetLevelStat scales base health, defence and
 * attack by level, difficulty and a random factor, then derives a power rating. Start builds a
 * display name from one random pick per variation list. In battle, AttackTriggers and
 * DamageTriggers roll each trigger's chance and give a new BattleStatus to one of the two
 * BattleHeroes. UseSkill fires every ready active skill, and ReloadAllSkills restarts all
 * cooldowns.
 */
using System.Collections.Generic;
using static Battle;
using UnityEngine;

public class Enemy : MonoBehaviour {

    public string enemyName;
    public string enemyInfo;
    public string showName;

    public float hp;
    public float maxHp;
    public float def;
    public float attack;
    public float critChance;
    public float speed;
    public float power;
    public int level;
    public float dif;

    public List<Skill> skills;

    public Sprite enemySprite;
    public Sprite icon;

    public List<Sprite> spritesVariation;

    public GameObject attackEffect;

    public List<NameVariations> variations;

    public List<TriggerStatus> triggerStatuses;

    [System.Serializable]
    public class NameVariations {
        public List<string> nameVariants;

        public string GetVariation() {
            // Integer Random.Range excludes its upper bound, so each variant has an equal chance
            // of being picked.
            return nameVariants[Random.Range(0, nameVariants.Count)];
        }
    }

    [System.Serializable]
    public class TriggerStatus {
        public enum TriggerType {
            Attack,
            Defence,
            Dead,
            Show
        }

        public BattleStatus addedStatus;

        public bool isNegative;

        public TriggerType triggerType;

        /// <summary>
        /// chance is a percentage compared against an integer roll of 0 to 99, so 100 always fires
        /// and 0 never does.
        /// </summary>
        [Range(0,100)]
        public float chance;
    }

    // Start is called before the first frame update
    void Start() {
        GenerateName();
    }

    // Update is called once per frame
    void Update() {
        
    }

    public void Heal(float healCount) {
        hp += healCount;
        if (hp > maxHp) {
            hp = maxHp;
        }
    }

    public void SetLevelStat(int setLevel, int addDif) {
        dif = addDif;
        level = setLevel;
        if (level < 1) {
            level = 1;
        }
        // The stored maxHp, def and attack act as base values, each scaled by level squared, a
        // random factor of 0.75 to 1.25 and (dif + 1), then rounded to one decimal. For example,
        // base maxHp 10 at level 2 with dif 0 and factor 1 gives 40 + 24 = 64.
        maxHp = (float)System.Math.Round((maxHp * level * level + 6 * level * level)*Random.Range(0.75f,1.25f) * (dif + 1f), 1);
        def = (float)System.Math.Round(def + (def / 8) * level * level * Random.Range(0.75f, 1.25f) * (dif + 1f), 1);
        attack = (float)System.Math.Round(attack + (attack / 15) * level * level * Random.Range(0.75f, 1.25f) * (dif + 1f), 1);
        hp = maxHp;
        // Continuing the example with def 8 becoming 12 and attack 15 becoming 19, plus speed 1
        // and critChance 0: (64 + 36 + 38 + 10 + 95) / 20 = 12.15, which rounds up to 13.
        power = Mathf.CeilToInt((((maxHp * 1f) + (def * 3) + (attack * 2) + (speed * 10) + (attack * 5 * (1 + (critChance/100)*2))))/20f);
    }

    public void AttackTriggers(BattleHero attacker, BattleHero target) {
        for (int i = 0; i < triggerStatuses.Count; i++) {
            // A negative attack trigger lands on the target and a positive one on the attacker;
            // each trigger rolls on its own, so several can fire on one hit.
            if (triggerStatuses[i].triggerType == TriggerStatus.TriggerType.Attack && Random.Range(0, 100) < triggerStatuses[i].chance) {
                if (triggerStatuses[i].isNegative) {
                    target.AddStatuses(new List<BattleStatus>() { new BattleStatus(triggerStatuses[i].addedStatus.type, triggerStatuses[i].addedStatus.lifeTime, triggerStatuses[i].addedStatus.count, triggerStatuses[i].isNegative) });
                }
                else {
                    attacker.AddStatuses(new List<BattleStatus>() { new BattleStatus(triggerStatuses[i].addedStatus.type, triggerStatuses[i].addedStatus.lifeTime, triggerStatuses[i].addedStatus.count, triggerStatuses[i].isNegative) });
                }
            }
        }
    }

    public void DamageTriggers(BattleHero attacker, BattleHero target) {
        for (int i = 0; i < triggerStatuses.Count; i++) {
            // The sides are reversed from AttackTriggers: a negative defence status goes to the
            // attacker and a positive one to the target.
            if (triggerStatuses[i].triggerType == TriggerStatus.TriggerType.Defence && Random.Range(0, 100) < triggerStatuses[i].chance) {
                if (triggerStatuses[i].isNegative) {
                    attacker.AddStatuses(new List<BattleStatus>() { new BattleStatus(triggerStatuses[i].addedStatus.type, triggerStatuses[i].addedStatus.lifeTime, triggerStatuses[i].addedStatus.count, triggerStatuses[i].isNegative) });
                }
                else {
                    target.AddStatuses(new List<BattleStatus>() { new BattleStatus(triggerStatuses[i].addedStatus.type, triggerStatuses[i].addedStatus.lifeTime, triggerStatuses[i].addedStatus.count, triggerStatuses[i].isNegative) });
                }
            }
        }
    }

    public void EffectTrigger(BattleStatus battleStatus, BattleHero enemy) {

    }

    public void GenerateName() {
        string generatedName = "";
        for (int i = 0; i < variations.Count; i++) {
            // Each pick is followed by a space, so the name ends with a trailing space; with no
            // variation lists the name is empty.
            generatedName = generatedName + variations[i].GetVariation() + " ";
        }

        enemyName = generatedName;
    }

    public void UseSkill(BattleHero currEnemy) {
        for (int i = 0; i < skills.Count; i++) {
            // Every ready non-passive skill fires in the same call, not just the first one found.
            if (skills[i].isReady && skills[i].skillType != Skill.SkillType.Passive) {
                skills[i].EnemyUseSkill(currEnemy);
            }
        }
    }

    public void ReloadAllSkills() {
        for (int i = 0; i < skills.Count; i++) {
            skills[i].StartReloadSkill();
        }
    }
}
