/*
 * Runs a wave-based shooter round from start to results screen. Start builds the enemy pools and
 * the player, then Reset starts wave one. Each wave picks a JSON enemy sheet, fills enemyList from
 * per-type pools and attaches health bars. Update then ticks everything and releases enemies
 * gradually. Enough POLGet charge switches to the POL state, and POLFinish begins the next wave
 * after three seconds. After the player dies, Result saves score and coins and fills the results
 * panel. Its buttons either replay through Reset or load scene 1 with a uiIndex.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;
using TapjoyUnity;
using DarkTonic.MasterAudio;

/// <summary>
///  게임의 전체적인 알고리즘을 담당
/// </summary>
public class GameController : Singleton<GameController> {
    
    /// <summary>
	///  게임의 상태
	/// </summary>
    public enum STATE {
        /// <summary>
        /// Update branches on these values, and ePAUSE skips all ticking. State changes to ePOL in
        /// POLGet, to eEND on player death, and to ePAUSE in Pause or before Result.
        /// </summary>
        ePLAY,
        ePOL,
        ePAUSE,
        eEND,
    }

    /// <summary>
    /// Seconds between each increase of curEnemy, the number of enemies allowed alive at once
    /// during a wave.
    /// </summary>
    public float regenTimer = 3.0f;
    /// <summary>
    /// POL charge needed to trigger the POL sequence; Update also divides by it for the charge bar,
    /// so it must not be zero.
    /// </summary>
    public int polLimit = 10;

    /// <summary>
    /// Index into enemySheet chosen for the current wave; also sent in the wave tracking events.
    /// </summary>
    private int sheetNumber;

    /// <summary>
	///  Enemy 데이터 쉬트
	/// </summary>
    public string[] enemySheet;

    /// <summary>
	///  각 Enemy 비율
	/// </summary>
    private int[] enemyRate;

    public GameObject gamePanel;
    public GameObject pausePanel;
    public GameObject resultPanel;

    /// <summary>
	///  플레이어의 이동 터치패드
	/// </summary>
    public MovePad movePad;

    /// <summary>
	///  플레이어
	/// </summary>
    [HideInInspector]
    public Player player;

    /// <summary>
	///  플레이어 위치 초기화 좌표
	/// </summary>
    public Transform startPoint;
    public UIProgressBar playerHealthBar;
    public UILabel playerHealthLabel;
    
    /// <summary>
	///  Enemy 위에 표시될 HUD Panel
	/// </summary>
    public UIPanel enemyHUD;

    /// <summary>
	///  Enemy Type당 Enemy List
	/// </summary>
    private List<Enemy>[] enemyPool;

    /// <summary>
	///  현재 웨이브에서 등장하는 Enemy List
	/// </summary>
    private List<Enemy> enemyList;

    /// <summary>
	///  Enemy Health Bar
	/// </summary>
    private List<UIProgressBar> enemyHealthBar;

    /// <summary>
	///  POL 애니메이션 컨트롤
	/// </summary>
    public POLAnimator polAnimator;

    /// <summary>
	///  POL Charge Bar
	/// </summary>
    public UIProgressBar polProgress;

    /// <summary>
	///  POL Charge Bar의 흔들림 효과를 담당하는 애니메이션
	/// </summary>
    public Animator polProgressAnimator;

    /// <summary>
	///  현재 게임의 상태
	/// </summary>
    public STATE state;

    /// <summary>
    /// State saved by Pause and restored by Resume.
    /// </summary>
    private STATE pauseState;
    /// <summary>
    /// Total enemies in the current wave, summed from the sheet's per-type counts; it also equals
    /// enemyList.Count.
    /// </summary>
    private int maxEnemy;
    /// <summary>
    /// Number of enemies allowed alive now; starts at 1 each wave and grows toward maxEnemy.
    /// </summary>
    private int curEnemy;
    private int liveEnemy;
    /// <summary>
    /// Shared timer: counts regen time during ePLAY and the delay before results during eEND.
    /// </summary>
    private float timer;

    /// <summary>
    ///  현재 POL Charge Amount
    /// </summary>
    public int polCount;
    public UILabel coinLabel;
    public UILabel scoreLabel;
    public UILabel waveLabel;
    public Animator waveAnimator;
    public UILabel waveStartLabel;
    public UILabel waveEndLabel;

    /// <summary>
	///  Stage에서 획득한 몫
	/// </summary>
    private int collectCoin;

    /// <summary>
	///  Stage에서 획득한 점수
	/// </summary>
    private int score;

    /// <summary>
	///  현재 진행중인 웨이브
	/// </summary>
    private int waveCount;

    public UILabel resultCoinLabel;
    public UILabel resultScoreLabel;
    public UILabel resultBestLabel;
    public UILabel resultTotalCoinLabel;
    public UILabel resultPanelTitle;
    public UISprite resultPanelIcon;
    public UILabel resultPanelName;
    public UILabel resultPanelBtn;
    public UILabel resultPanelDesc;
    /// <summary>
    /// Result sets this from 0 to 8: 0-5 is an upgrade item, 6-7 is a hunter, and 8 is the ad
    /// reward. ResultBtn reads it.
    /// </summary>
    public int resultPanelIndex;
    
    /// <summary>
	///  해당 Stage에서의 업적을 위한 킬 카운터
	/// </summary>
    private int killCount;

    /// <summary>
    /// Set when the "result" placement reports ready content; Result clears it after showing the
    /// content once.
    /// </summary>
    private bool haveResultPlacement;
    private TJPlacement resultPlacement;

	// Use this for initialization
	void Start () {
        MasterAudio.TriggerPlaylistClip("ingame_bgm");
        Application.targetFrameRate = 60;

        #region EnemyList 초기화
        // One pool per enemy type, for nine types. Each wave's sheet must supply the keys t0 to t8
        // to match.
        enemyPool = new List<Enemy>[9];
        for(int i = 0;i < enemyPool.Length;i++) {
            enemyPool[i] = new List<Enemy>();
        }
        enemyList = new List<Enemy>();
        enemyHealthBar = new List<UIProgressBar>();
        #endregion

        #region Player 초기화
        // The player prefab is chosen by the saved "character" index, for example pc/Player1. The
        // player must exist before Reset, which calls player.Reset.
        GameObject playerObj = Instantiate((GameObject)Resources.Load(string.Format("pc/Player{0}", SecurePlayerPrefs.GetInt("character", 0))));
        playerObj.transform.SetParent(transform, true);
        player = playerObj.GetComponent<Player>();
        #endregion

        // Called after the lists above exist, because Reset walks enemyHealthBar and starts the
        // first wave.
        Reset();
    }

    void OnEnable() {
        // Subscribes before requesting, so the success callback for this request is not missed;
        // OnDisable removes the handler.
        TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
        resultPlacement = TJPlacement.CreatePlacement("result");
        resultPlacement.RequestContent();
    }

    void OnDisable() {
        TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess;
    }

    public void HandlePlacementRequestSuccess(TJPlacement placement) {
        // The flag is only set when content is both available and ready, so Result falls back to
        // AdController otherwise.
        if(placement.IsContentAvailable() && placement.IsContentReady()) {
            haveResultPlacement = true;
        }
    }
    
    /// <summary>
	///  다음 웨이브를 진행
	/// </summary>
	/// <param name="delay">웨이브 시작 텀</param>
    private void WaveStart(float delay) {
        StartCoroutine(WaveStartColoutine(delay));
    }

    /// <summary>
	///  다음 웨이브를 진행
	/// </summary>
	/// <param name="delay">웨이브 시작 텀</param>
    private IEnumerator WaveStartColoutine(float delay) {
        yield return new WaitForSeconds(delay);
        // Reset sets waveCount to 0, so the first wave after a reset is wave 1.
        waveCount++;

        state = STATE.ePLAY;
        maxEnemy = 0;
        // Only one enemy may be alive at first; Update raises this over time.
        curEnemy = 1;
        polCount = 0;
        timer = 0;

        waveLabel.text = string.Format("WAVE {0}", waveCount);
        waveStartLabel.text = string.Format("WAVE {0}", waveCount);
        waveAnimator.Play("waveStart", 0, 0);
        MasterAudio.PlaySoundAndForget("wave_start");
        // Enemies from the previous wave are reset before the list is rebuilt, so none stay
        // active.
        for(int i = 0;i < enemyList.Count;i++) {
            enemyList[i].Reset();
        }
        enemyList.Clear();

        #region WaveSheet를 통한 각 웨이브당 Enemy의 비율을 결정
        // Upper bounds of the sheet ranges for each difficulty level; level n draws from
        // wavePool[n-1] (or 0) up to wavePool[n], exclusive.
        int[] wavePool = new int[] {7, 14, 26, 46, 68};
        // Waves 1-5 give level 0, waves 6-10 give level 1, and so on; wave 20 gives (19)/5 = 3,
        // and anything above 20 is fixed at 4.
        int waveLevel = waveCount > 20 ? 4 : (waveCount - 1) / 5;
        // For example, wave 7 gives level 1, so Range(7, 14) picks a sheet from 7 to 13. Wave 21
        // picks from 46 to 67, so enemySheet needs at least 68 entries.
        sheetNumber = UnityEngine.Random.Range(waveLevel > 0 ? wavePool[waveLevel - 1] : 0, wavePool[waveLevel]);

        Debug.LogFormat("Wave : {0}, Sheet : {1}", waveCount, sheetNumber);

        Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize(enemySheet[sheetNumber]);
        enemyRate = new int[enemyPool.Length];
        for(int i = 0;i < enemyRate.Length;i++) {
            // Each t{i} value is the count of type i+1 enemies in this wave. The value goes
            // through long.Parse because the JSON parser returns whole numbers as long.
            enemyRate[i] = (int)long.Parse(data[string.Format("t{0}", i)].ToString());
        }

        #endregion
        
        #region 패턴에 맞게 Enemy 배치
        for(int i = 0;i < enemyRate.Length;i++) {
            maxEnemy += enemyRate[i];
            for(int j = 0;j < enemyRate[i];j++) {
                // Pools only grow. If pool 2 holds 2 enemies and the sheet asks for 4, two more
                // are created; a later request for 1 reuses the first one.
                if(enemyPool[i].Count < enemyRate[i]) {
                    enemyPool[i].Add(CreateEnemy(i + 1));
                }
            }
            // Takes exactly enemyRate[i] enemies from the front of the pool. The list is ordered
            // by type, and this order ties enemyList[i] to enemyHealthBar[i].
            enemyList.AddRange(enemyPool[i].GetRange(0, enemyRate[i]));
        }
        #endregion

        // Health bars are created lazily and kept between waves, so after the largest wave so far
        // no new ones are made.
        for(int i = 0;i < maxEnemy;i++) {
            if(enemyHealthBar.Count <= i) {
                GameObject healthBarObj = NGUITools.AddChild(enemyHUD.gameObject, Resources.Load<GameObject>("Prefab/HealthBar"));
                UIProgressBar healthBar = healthBarObj.GetComponent<UIProgressBar>();
                enemyHealthBar.Add(healthBar);
            }
            // Anchoring the bar to the enemy's object makes it follow that enemy on the HUD.
            enemyHealthBar[i].GetComponent<UIWidget>().SetAnchor(enemyList[i].gameObject, 0, 0, 0, 0);
            // Bar width scales with maximum life; an enemy with maxLife 5 gets a 30 by 8
            // background.
            enemyHealthBar[i].backgroundWidget.SetDimensions((int)(6 * enemyList[i].maxLife), 8);
        }
        
        Singleton<AdController>.Instance.RequestAd();
    }
    
    /// <summary>
	///  한 웨이브 클리어
	/// </summary>
    private void WaveEnd() {
        // Reports the finished sheet with "Y"; Result reports the sheet that was being played with
        // "N".
        Tapjoy.TrackEvent("ingame", string.Format("info_wave_{0}", sheetNumber), "Y", null, 0);
        
        // Achievement wave 도전과제 true
        if(waveCount >= 1 && SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress("wave0") <= 0) {
            SA_Singleton<UM_GameServiceManager>.Instance.IncrementAchievement("wave0", 100);
        } else if(waveCount >= 10 && SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress("wave1") <= 0) {
            SA_Singleton<UM_GameServiceManager>.Instance.IncrementAchievement("wave1", 100);
        } else if(waveCount >= 30 && SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress("wave2") <= 0) {
            SA_Singleton<UM_GameServiceManager>.Instance.IncrementAchievement("wave2", 100);
        } else if(waveCount >= 50 && SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress("wave3") <= 0) {
            SA_Singleton<UM_GameServiceManager>.Instance.IncrementAchievement("wave3", 100);
        } else if(waveCount >= 100 && SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress("wave4") <= 0) {
            SA_Singleton<UM_GameServiceManager>.Instance.IncrementAchievement("wave4", 100);
        }
        
        AddScore(100);

        // Only POLFinish reaches this method, so a wave ends only through the POL sequence. The
        // next one starts after a 3-second gap.
        WaveStart(3.0f);
    }

	// Update is called once per frame
	void Update () {
        // For example, polCount 7 with polLimit 10 fills the bar to 0.7.
        polProgress.value = (float)polCount / polLimit;
        playerHealthBar.value = player.life / player.maxLife;
        // Life is rounded up for display, so life 4.2 of maxLife 10 reads "5/10".
        playerHealthLabel.text = string.Format("{0:D}/{1:F0}", Mathf.CeilToInt(player.life), player.maxLife);
        coinLabel.text = collectCoin.ToString();
        scoreLabel.text = score.ToString();
        
        // Effects, items and the player freeze while paused or after Result.
        if(state != STATE.ePAUSE) {
            Singleton<EffectManager>.Instance.Tick();
            Singleton<ItemManager>.Instance.Tick();
            player.Tick();
        }

        switch(state) {
            case STATE.ePLAY:
                // The rest of this case still runs on the frame of death; the next frames go to
                // eEND.
                if(!player.IsAlive()) {
                    timer = 0;
                    state = STATE.eEND;
                    MasterAudio.FadeAllPlaylistsToVolume(0, 0.5f);
                }

                // Counted fresh each frame from active enemies only; only active enemies are
                // ticked.
                liveEnemy = 0;
                for(int i = 0;i < enemyList.Count;i++) {
                    if(enemyList[i].isActiveAndEnabled) {
                        liveEnemy++;
                        enemyList[i].Tick();
                    }
                    // A bar shows only for an active enemy that is damaged but still alive;
                    // full-health or dead enemies hide it.
                    if(enemyList[i].isActiveAndEnabled && enemyList[i].life < enemyList[i].maxLife && enemyList[i].life > 0) {
                        if(!enemyHealthBar[i].isActiveAndEnabled) {
                            enemyHealthBar[i].gameObject.SetActive(true);
                        }
                        enemyHealthBar[i].value = enemyList[i].life / enemyList[i].maxLife;
                    } else {
                        enemyHealthBar[i].gameObject.SetActive(false);
                    }
                    // Enemies that finished their end state go back to their reset state, so they
                    // can be respawned.
                    if(enemyList[i].state == Enemy.STATE.eEND) {
                        enemyList[i].Reset();
                    }
                }

                // Only one random slot is tried per frame. If it is already active, the spawn
                // waits for a later frame.
                if(liveEnemy < curEnemy) {
                    int index = UnityEngine.Random.Range(0, enemyList.Count);
                    if(!enemyList[index].isActiveAndEnabled) {
                        enemyList[index].SetEnemy();
                    }
                }

                // With regenTimer 3 and maxEnemy 5, curEnemy reaches 5 about 12 seconds into the
                // wave.
                if(curEnemy < maxEnemy) {
                    timer += Time.deltaTime;
                    if(timer > regenTimer) {
                        timer = 0;
                        curEnemy++;
                        Debug.LogFormat("Wave : {0}, Sheet : {1}, Count : {2}", waveCount, sheetNumber, curEnemy);
                    }
                }
            break;
            case STATE.ePOL:
                // During POL, enemies are not ticked or spawned; only the animator advances.
                polAnimator.Tick();
                for(int i = 0;i < enemyList.Count;i++) {
                    // Dead enemies lose their health bar. Enemies in their end state are reset
                    // here, as in ePLAY.
                    if(enemyList[i].state == Enemy.STATE.eDEAD && enemyHealthBar[i].isActiveAndEnabled) {
                        enemyHealthBar[i].gameObject.SetActive(false);
                    } else if(enemyList[i].state == Enemy.STATE.eEND) {
                        enemyList[i].Reset();
                    }
                }
            break;
            case STATE.eEND:
                // Waits 3 seconds after death, and only while the game panel is showing, before
                // showing results once.
                timer += Time.deltaTime;
                if(NGUITools.GetActive(gamePanel) && timer > 3.0f) {
                    state = STATE.ePAUSE;
                    Result();
                }
            break;
        }
    }
    
    /// <summary>
	///  Type에 맞춰 Enemy 생성
	/// </summary>
	/// <returns>The enemy.</returns>
	/// <param name="type">Enemy 타입</param>
    private Enemy CreateEnemy(int type) {
        // Enemy type numbers start at 1, matching the prefabs EnemyType1 to EnemyType9.
        GameObject enemyObj = Instantiate(Resources.Load(string.Format("Enemy/EnemyType{0}", type))) as GameObject;
        enemyObj.transform.SetParent(transform, false);
        Enemy enemy = enemyObj.GetComponent<Enemy>();
        enemy.Reset();
        return enemy;
    }

    /// <summary>
	///  POL Amount 증가
	/// </summary>
	/// <param name="amount">획득한 POL</param>
    public void POLGet(int amount) {
        // Charge and kills gained outside ePLAY, such as enemies killed by the POL bomb, are
        // ignored.
        if(state != STATE.ePLAY)
            return;

        // Achievement kill 도전과제 true
        killCount += amount;
        // killCount includes totals from earlier runs, because Reset loads it from the saved
        // "killCount".
        if(killCount >= 100 && SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress("kill0") <= 0) {
            SA_Singleton<UM_GameServiceManager>.Instance.IncrementAchievement("kill0", 100);
        } else if(killCount >= 1000 && SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress("kill1") <= 0) {
            SA_Singleton<UM_GameServiceManager>.Instance.IncrementAchievement("kill1", 100);
        } else if(killCount >= 10000 && SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress("kill2") <= 0) {
            SA_Singleton<UM_GameServiceManager>.Instance.IncrementAchievement("kill2", 100);
        }

        // Any charge over the limit is dropped, because the count is set back to zero instead of
        // reduced.
        polCount += amount;
        polProgressAnimator.Play("polCharge", 0, 0);
        // Reaching the limit starts the POL sequence and shows the wave-clear label.
        if(polCount >= polLimit) {
            polCount = 0;
            polAnimator.Play();
            state = STATE.ePOL;
            MasterAudio.FadePlaylistToVolume(0, 0.3f);
            MasterAudio.PlaySoundAndForget("wave_clear");

            waveEndLabel.text = string.Format("WAVE {0}\nCLEAR!", waveCount);
            waveAnimator.Play("waveEnd", 0, 0);
        }
    }

    /// <summary>
	///  POL 스킬 발동
	/// </summary>
    public void POLBomb() {
        // Sets every enemy in the wave to zero life and kills it, including enemies that were
        // never spawned.
        for(int i = 0;i < enemyList.Count;i++) {
            enemyList[i].life = 0;
            enemyList[i].Dead();
        }
        MasterAudio.FadePlaylistToVolume(1, 0.5f);
    }

    /// <summary>
	///  POL 스킬 종료
	/// </summary>
    public void POLFinish() {
        // Scores the cleared wave and schedules the next one.
        WaveEnd();
    }

    /// <summary>
	///  점수 증감
	/// </summary>
	/// <param name="amount">증감량</param>
    public void AddScore(int amount) {
        score += amount;
    }

    /// <summary>
	///  몫 증감
	/// </summary>
	/// <param name="amount">증감량</param>
    public void AddCoin(int amount) {
        collectCoin += amount;
    }
    
    /// <summary>
	///  게임을 일시정지
	/// </summary>
    public void Pause() {
        // The timeScale check makes repeated calls harmless; the second call returns before
        // overwriting pauseState.
        if(Time.timeScale < 1)
            return;

        Time.timeScale = 0;
        pauseState = state;
        state = STATE.ePAUSE;
        NGUITools.SetActive(pausePanel, true);
    }

    /// <summary>
	///  게임 정지 중 던전으로 돌아옴
	/// </summary>
    public void Resume() {
        // Works like Pause in reverse: only a paused timeScale is restored, so the saved state is
        // applied only once.
        if(Time.timeScale > 0)
            return;

        Time.timeScale = 1;
        state = pauseState;
        NGUITools.SetActive(pausePanel, false);
    }

    /// <summary>
	///  결과 표시
	/// </summary>
    public void Result() {
        MasterAudio.FadePlaylistToVolume(1, 0.5f);
        // Marks the sheet of the wave the player died in as not cleared.
        Tapjoy.TrackEvent("ingame", string.Format("info_wave_{0}", sheetNumber), "N", null, 0);
        Tapjoy.TrackEvent("ingame", "end_game", string.Format("hunter{0}", player.index), null, waveCount);

        SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore("ranking", score);
        // Saves the running kill total so the next Reset continues from it.
        SecurePlayerPrefs.SetInt("killCount", killCount);
        
        NGUITools.SetActive(gamePanel, false);
        NGUITools.SetActive(resultPanel, true);
        UIPlayTween resultPanelTween = resultPanel.GetComponent<UIPlayTween>();
        resultPanelTween.Play(true);
        MasterAudio.PlaySoundAndForget("UI_inout");

        // 최고 점수 갱신
        int best = SecurePlayerPrefs.GetInt("bestScore", 0);
        // The best score is updated only when this run beats it.
        if(best < score) {
            best = score;
            SecurePlayerPrefs.SetInt("bestScore", best);
        }

        // 던전 몫 획득량을 DB에 저장
        int total = collectCoin + SecurePlayerPrefs.GetInt("coinAmount", 0);
        // Adds this run's coins to the saved total; the total then decides whether the offers
        // below are affordable.
        SecurePlayerPrefs.SetInt("coinAmount", total);
        resultScoreLabel.text = score.ToString();
        resultBestLabel.text = string.Format("BEST:{0}", best);
        resultCoinLabel.text = collectCoin.ToString();
        resultTotalCoinLabel.text = total.ToString();
        
        // 결과창에 표시될 항목을 임의의 숫자로 지정
        int[] rand = new int[9];
        int count = 0;
        // Builds the candidates: upgrades below level 10, hunters 6 and 7 if "character_1" or
        // "character_2" is still 0, and always 8. This means count is at least 1.
        for(int i = 0;i < rand.Length;i++) {
            if(i < 6) {
                if(SecurePlayerPrefs.GetInt(string.Format("upgrade_{0}", i), 0) < 10)
                    rand[count++] = i;
            } else if(i < 8) {
                if(SecurePlayerPrefs.GetInt(string.Format("character_{0}", i - 5), 0) == 0)
                    rand[count++] = i;
            } else {
                rand[count++] = i;
            }
        }
        int fare = 0;
        // The upper bound is exclusive, so only the filled part of rand is picked from.
        int index = UnityEngine.Random.Range(0, count);
        resultPanelIndex = rand[index];

        #region 결과 창 표시
        if(resultPanelIndex < 6) {
            // Indices 0 to 5 map straight onto Item.TYPE for the cost and onto the name and
            // description arrays.
            fare = ItemManager.GetItemCost((Item.TYPE)resultPanelIndex);
            resultPanelTitle.text = "CHECK IT OUT!";
            resultPanelIcon.spriteName = string.Format("item_result_{0}", resultPanelIndex);
            string[] name = new string[] {"BOXING GLOVE", "SHOES", "PINWHELL", "MAGNET", "MEAT", "HP MAX UP"};
            resultPanelName.text = name[resultPanelIndex];

            // When coins fall short, the text shows the gap, for example a fare of 300 and a total
            // of 120 gives "180 coins left".
            if(total >= fare) {
                string[] desc = new string[] {"ATK will increase by +1 for a while.\nUpgrade it right now!",
                    "SPD will increase for a while.\nUpgrade it right now!",
                    "RPM will increase for a while.\nUpgrade it right now!",
                    "Wider range of item acquisition for a while.\nUpgrade it right now!",
                    "Immediately recover HP partialy.\nUpgrade it right now!",
                    "Increases MAX HP.\nUpgrade it right now!"
                };
                resultPanelDesc.text = desc[resultPanelIndex];
                resultPanelBtn.text = "Upgrade";
            } else {
                string[] desc = new string[] {"ATK will increase by +1 for a while.\n{0} coins left till upgrade.", 
                    "SPD will increase for a while.\n{0} coins left till upgrade.", 
                    "RPM will increase for a while.\n{0} coins left till upgrade.", 
                    "Wider range of item acquisition for a while.\n{0} coins left till upgrade.", 
                    "Immediately recover HP partialy.\n{0} coins left till upgrade.", 
                    "Increases MAX HP.\n{0} coins left till upgrade."
                };
                resultPanelDesc.text = string.Format(desc[resultPanelIndex], fare - total);
                resultPanelBtn.text = "Check now";
            }
        } else if(resultPanelIndex < 8) {
            // Every hunter uses the same unlock fare.
            fare = UIController.OPEN_CHARACTER_FARE;
            resultPanelIcon.spriteName = "item_result_7";
            resultPanelTitle.text = "NEW HUNTER!";
            string[] name = new string[] {"John & Jack", "James & Dean", "Jane & Bill"};
            // The index minus 5 gives 1 or 2, so only the last two names are shown here.
            resultPanelName.text = name[resultPanelIndex - 5];

            if(total >= fare) {
                resultPanelDesc.text = string.Format("{0} awaits you!\nUnlock it right now!", name[resultPanelIndex - 5]);
                resultPanelBtn.text = "Unlock\ncharacter";
            } else {
                resultPanelDesc.text = string.Format("{0} awaits you!\n{1} coins left till unlock.", name[resultPanelIndex - 5], fare - total);
                resultPanelBtn.text = "Check now";
            }
        } else {
            // The ad reward amount is both displayed and used as fare.
            fare = AdController.AdReward;
            resultPanelIcon.spriteName = "item_result_6";
            resultPanelName.text = "REWARD";
            resultPanelTitle.text = "WATCHING VIDEO!";
            resultPanelDesc.text = string.Format("Watch ad and get {0} coins!\nWatch it now!", fare);
            resultPanelBtn.text = "Watch";
        }
        #endregion

        // Either the ready placement or an AdController ad is shown, never both; the placement is
        // used only once.
        if(haveResultPlacement) {
            haveResultPlacement = false;
            resultPlacement.ShowContent();
        } else {
            Singleton<AdController>.Instance.ShowAd();
        }
    }

    /// <summary>
    ///  결과창의 버튼 클릭 시 동작을 결정
    /// </summary>
    public void ResultBtn() {
        // Uses the same 0-5, 6-7, 8 split as Result.
        if(resultPanelIndex < 6) {
            ExitToUpgrade();
        } else if(resultPanelIndex < 8) {
            // Selects the offered hunter as the current character, using the same index minus 5 as
            // "character_" in Result.
            SecurePlayerPrefs.SetInt("character", resultPanelIndex - 5);
            Exit();
        } else {
            ExitToShop();
        }
    }

    /// <summary>
	///  다시 하기 버튼 클릭 시 재시작
	/// </summary>
    public void RetryBtn() {
        UIPlayTween resultPanelTween = resultPanel.GetComponent<UIPlayTween>();
        resultPanelTween.Play(false);
        MasterAudio.PlaySoundAndForget("UI_inout");
        StartCoroutine(Retry());
    }

    /// <summary>
	///  다시 하기 버튼 클릭 시 재시작
	/// </summary>
    private IEnumerator Retry() {
        // Waits for the panel's closing tween before resetting.
        yield return new WaitForSeconds(1.0f);
        Reset();
    }

    /// <summary>
	///  게임 데이터를 리셋
	/// </summary>
    public void Reset() {
        // Reset starts a new run but does not touch Time.timeScale or state directly; WaveStart
        // sets ePLAY when its coroutine runs.
        player.Reset(startPoint);
        collectCoin = 0;
        score = 0;
        waveCount = 0;

        Singleton<EffectManager>.Instance.Reset();
        Singleton<ItemManager>.Instance.Reset();
        // Hides every bar, because they stay anchored to enemies from the previous run.
        for(int i = 0;i < enemyHealthBar.Count;i++) {
            enemyHealthBar[i].gameObject.SetActive(false);
        }
        NGUITools.SetActive(resultPanel, false);
        NGUITools.SetActive(gamePanel, true);
        // A zero delay still runs through the coroutine, so the wave is set up after the
        // coroutine's first yield.
        WaveStart(0);

        killCount = SecurePlayerPrefs.GetInt("killCount", 0);
    }
    
    /// <summary>
	///  던전 화면으로 돌아감
	/// </summary>
    public void Exit() {
        // Keeps a uiIndex that was already set, so ExitToUpgrade and ExitToShop keep their value.
        if(PlayerPrefs.GetInt("uiIndex", 0) == 0) {
            PlayerPrefs.SetInt("uiIndex", 1);
        }
        // Restores timeScale in case Exit is called from the pause panel while paused.
        Resume();
        SceneManager.LoadSceneAsync(1);
    }

    /// <summary>
	///  강화 화면으로 돌아감
	/// </summary>
    public void ExitToUpgrade() {
        // Sets the target screen before Exit; because the value is not 0, Exit leaves it as it is.
        PlayerPrefs.SetInt("uiIndex", 2);
        Exit();
    }

    /// <summary>
	///  상점화면으로 돌아감
	/// </summary>
    public void ExitToShop() {
        PlayerPrefs.SetInt("uiIndex", 3);
        Exit();
    }
}
