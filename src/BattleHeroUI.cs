/*
 * Drives one combatant's portrait in battle. CreateUI binds a BattleHero and picks its hero or
 * enemy icon, and the other methods all read that bound hero, so CreateUI must run first. Tick
 * refreshes the health bar, the turn bar and the ready-skill glow. Damage flashes and shakes the
 * icon and then calls Tick, while Death greys the portrait and zeroes both bars. A click fires an
 * ally's first skill, or makes an enemy the battle's selected target.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BattleHeroUI : MonoBehaviour {

    public Image heroBack;
    public Image heroIcon;
    public Image selectedOutline;
    public Image deathIcon;
    public bool isHero;

    public Slider hpBar;
    public Slider turnBar;

    public Battle.BattleHero currHero;

    public ParticleSystem skillActive;
    public GameObject skillActivePrefab;

    public Transform effectsAncor;

    // Start is called before the first frame update
    void Start() {
        if (skillActivePrefab != null) {
            // The particle system is cloned as a child of this portrait so the glow moves with it;
            // with no prefab, skillActive keeps the value set in the inspector.
            skillActive = Instantiate(skillActivePrefab.GetComponent<ParticleSystem>(), transform);
        }
    }

    // Update is called once per frame
    void Update() {
        
    }

    public void CreateUI(Battle.BattleHero newHero) {
        currHero = newHero;
        isHero = newHero.isHero;

        if (isHero) {
            heroIcon.sprite = currHero.currHeroStats.icon;
        }
        else {
            heroIcon.sprite = currHero.currEnemyStats.icon;
        }
    }

    public void Damage() {
        deathIcon.gameObject.SetActive(true);
        // The red flash lasts 0.15 s, and its completion callback goes back to white only if the
        // hero is still alive, so a killing blow does not undo Death's grey.
        heroIcon.DOColor(Color.red,0.15f).OnComplete(() => {
            BackToNormal();
        });

        heroIcon.rectTransform.DOShakePosition(0.1f,5f);

        Tick();
    }

    public void BackToNormal() {
        if (!currHero.isDead) {
            heroIcon.DOColor(Color.white, 0.15f);
        }
    }

    public void Tick() {
        if (!currHero.isDead) {
            if (isHero) {

                hpBar.value = currHero.currHeroStats.hp / currHero.currHeroStats.hpMax;

                // The glow starts only when the first skill is ready and not already playing, so
                // repeated ticks do not restart it.
                if (currHero.currHeroStats.skills.Count > 0 && currHero.currHeroStats.skills[0].isReady && skillActive != null && !skillActive.isPlaying) {
                    skillActive.Play();

                    TutorialController.instance.ShowFirstTutorial("BattleTutorialWithAlly");
                }

            } else {
                hpBar.value = currHero.currEnemyStats.hp / currHero.currEnemyStats.maxHp;
                if (currHero == Battle.instance.currBattleEnemy) {
                    selectedOutline.color = new Color(1f, 0.86f, 0f);
                }
            }

            // turnCount is read on a 0 to 100 scale, so a value of 50 fills the bar halfway.
            turnBar.value = currHero.turnCount / 100f;
        }
    }

    public void ClickBattleHero() {
        if (!currHero.isDead) {
            if (isHero) {
                if (currHero.currHeroStats.skills.Count > 0) {
                    currHero.currHeroStats.UseSkill(0, currHero);
                }

                if (skillActive != null && skillActive.isPlaying) {
                    skillActive.Stop();
                    skillActive.Clear();
                }

            } else {
                Battle.instance.SelectNewEnemy(currHero);
            }
        }
    }

    public void Death() {
        deathIcon.gameObject.SetActive(true);
        deathIcon.DOFade(1f, 0.5f);
        heroIcon.DOColor(new Color(0.25f,0.25f,0.25f), 0.5f);
        hpBar.value = 0;
        turnBar.value = 0;

        if (!isHero) {
            selectedOutline.color = Color.white;
        }

        if (skillActive != null && skillActive.isPlaying) {
            skillActive.Stop();
            skillActive.Clear();
        }
    }
}
