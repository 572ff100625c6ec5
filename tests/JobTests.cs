// One test for each thing the game does.
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class JobTests : Play
{
    [Fact]
    public void StartPlacesTheSavedCharacterAndBeginsWaveOneFromALevelZeroSheet()
    {
        PlayerPrefs.SetInt("character", 2);
        Engine.LoadScene(0);
        // The sheet has 68 entries, the last bound used in RuleTests, and the first seven are
        // built differently from the rest. Wave 1 must draw from those seven, so exactly one
        // EnemyType1 appears.
        GameController.Instance.enemySheet = Enumerable.Range(0, 68).Select(n => Only(n < 7 ? 1 : 2)).ToArray();
        Frames(1);
        GameController gc = GameController.Instance;
        Assert.Equal(2, gc.player.index);
        Assert.True(Vector3.Distance(gc.startPoint.position, gc.player.transform.position) < 0.001f);
        Assert.Equal(gc.player.maxLife, gc.player.life);
        Assert.Equal("WAVE 1", gc.waveLabel.text);
        Assert.Equal("EnemyType1", Assert.Single(Enemies()).gameObject.name);
    }

    [Fact]
    public void OneMoreEnemyEveryRegenTimerAndEachHuntsThePlayer()
    {
        GameController gc = StartGame(Only(3, 3));
        Frames(1);
        Enemy first = Assert.Single(Enemies());
        // Waiting one regenTimer period should add exactly one more enemy.
        Frames(gc.regenTimer);
        Assert.Equal(2, Enemies().Count);
        Vector3 player = gc.player.localTrans.localPosition;
        Assert.Equal(player.x, first.activePath.Last().x, 3);
        Assert.Equal(player.y, first.activePath.Last().y, 3);

        first.transform.localPosition = new Vector3(5, 5);
        Frames(1 / 60f);
        Assert.True(Vector3.Distance(first.transform.localPosition, new Vector3(1.5f, 1.3f)) < 0.05f);
    }

    [Fact]
    public void EachKindActsItsWay()
    {
        // 101 chases.
        Enemy chaser = Spawned(1, out GameController gc);
        // The player's atk is zeroed so the enemy survives the contact under test.
        gc.player.atk = 0;
        chaser.transform.localPosition = gc.player.localTrans.localPosition + new Vector3(1, 0);
        Assert.True(Until(() => Vector3.Distance(chaser.transform.localPosition, gc.player.localTrans.localPosition) < 0.5f, 4));

        // 102 touches the player, lays a trap on it and leaves.
        Enemy trapper = Spawned(9, out gc);
        gc.player.atk = 0;
        trapper.transform.localPosition = gc.player.localTrans.localPosition;
        Assert.True(Until(() => !trapper.isActiveAndEnabled, 2));
        Frames(2 / 60f);
        // The score stays "0", which shows the trapper left rather than being killed.
        Assert.Equal("0", gc.scoreLabel.text);
        float trap = Resources.Load<GameObject>("Prefab/Trap").GetComponent<Bullet>().atk;
        // Life drops by the trapper's touch plus the atk of the Trap prefab's Bullet.
        Assert.Equal(gc.player.maxLife - trapper.atk - trap, gc.player.life);

        // 202 stops, readies and fires at the player.
        EnemyType202 shooter = (EnemyType202)Spawned(5, out gc);
        shooter.transform.localPosition = gc.player.localTrans.localPosition + new Vector3(0, 1.2f);
        Animator animator = shooter.GetComponent<Animator>();
        Assert.True(Until(() => animator.GetCurrentAnimatorStateInfo(0).IsName("ready"), shooter.bulletCool + 0.1f));
        Vector3 standing = shooter.transform.localPosition;
        Assert.True(Until(() => Effects<Bullet>("Bullet").Any(), shooter.bulletDelay + 0.1f));
        // The shooter must stand still from ready until its bullet exists.
        Assert.Equal(standing, shooter.transform.localPosition);
        Assert.True(Until(() => gc.player.life == gc.player.maxLife - shooter.bulletAtk, 2));

        // 302 readies, then dashes.
        EnemyType302 dasher = (EnemyType302)Spawned(6, out gc);
        dasher.transform.localPosition = gc.player.localTrans.localPosition + new Vector3(0, 1.5f);
        animator = dasher.GetComponent<Animator>();
        Assert.True(Until(() => animator.GetCurrentAnimatorStateInfo(0).IsName("ready"), dasher.dashCool + 0.1f));
        Assert.True(Until(() => animator.GetCurrentAnimatorStateInfo(0).IsName("go"), dasher.dashDelay + 0.1f));
        Vector3 from = dasher.transform.localPosition;
        Frames(1 / 60f);
        // One 1/60 s frame at dashSpeed covers dashSpeed/60; for example, a dashSpeed of 6 moves
        // 0.1.
        Assert.Equal(dasher.dashSpeed / 60, Vector3.Distance(from, dasher.transform.localPosition), 3);
    }

    [Fact]
    public void ThePlayerMovesSpinsAndItsWeaponHitsAndKills()
    {
        Enemy enemy = Spawned(3, out GameController gc);
        Vector3 start = gc.player.localTrans.localPosition;
        float turn = gc.player.transform.GetChild(1).eulerAngles.z;
        Drag(gc.movePad, new Vector3(1, 0));
        Frames(0.5f);
        // Half a second of full-right input moves the player 0.5 × moveSpeed on x, checked to one
        // decimal.
        Assert.Equal(start.x + 0.5f * gc.player.moveSpeed, gc.player.localTrans.localPosition.x, 1);
        Assert.NotEqual(turn, gc.player.transform.GetChild(1).eulerAngles.z);
        gc.movePad.onDragEnd();
        Frames(1 / 60f);

        Hit(gc, enemy);
        Assert.Equal(enemy.maxLife - gc.player.GetDamage(), enemy.life);
        Assert.Single(Effects<EffectHit>("EffectHit"));
        float near = Vector3.Distance(enemy.transform.localPosition, gc.player.localTrans.localPosition);
        Frames(2 / 60f);
        // After a hit the enemy is pushed away, so its distance to the player grows.
        Assert.True(Vector3.Distance(enemy.transform.localPosition, gc.player.localTrans.localPosition) > near);
        UIProgressBar bar = gc.enemyHUD.transform.GetChild(0).GetComponent<UIProgressBar>();
        Assert.True(bar.isActiveAndEnabled);
        Assert.Equal(enemy.life / enemy.maxLife, bar.value);

        // Life equal to one hit's damage makes the next hit lethal.
        enemy.life = gc.player.GetDamage();
        enemy.transform.localPosition = new Vector3(1, 1);
        Frames(1 / 60f);
        Hit(gc, enemy);
        Assert.Equal(Enemy.STATE.eDEAD, enemy.state);
        Frames(1 / 60f);
        Assert.Equal(enemy.score.ToString(), gc.scoreLabel.text);
        Assert.Equal(enemy.dropCoin.ToString(), gc.coinLabel.text);
        // One kill adds one to polCount.
        Assert.Equal(1, gc.polCount);

        enemy = Spawned(3, out gc);
        enemy.life = gc.player.GetDamage();
        // A bare object tagged WeaponB with a collider is enough to count as a weapon hit.
        GameObject bullet = new GameObject { tag = "WeaponB" };
        bullet.AddComponent<Collider2D>().radius = 0.1f;
        bullet.transform.position = enemy.transform.position;
        Frames(1 / 60f);
        Assert.Equal(Enemy.STATE.eDEAD, enemy.state);
    }

    [Fact]
    public void EnemiesHurtThePlayerAndAtZeroLifeTheResultsOpenThreeSecondsLater()
    {
        Enemy enemy = Spawned(1, out GameController gc);
        gc.player.atk = 0;
        enemy.transform.localPosition = gc.player.localTrans.localPosition;
        Frames(2 / 60f);
        Assert.Equal(gc.player.maxLife - enemy.atk, gc.player.life);
        Assert.Equal($"{gc.player.life}/{gc.player.maxLife}", gc.playerHealthLabel.text);
        Assert.Equal(gc.player.life / gc.player.maxLife, gc.playerHealthBar.value);

        // Life is set to one enemy touch. The enemy steps away for a frame and back so the next
        // touch is a fresh contact.
        gc.player.life = enemy.atk;
        enemy.transform.localPosition = new Vector3(1, 1);
        Frames(1 / 60f);
        enemy.transform.localPosition = gc.player.localTrans.localPosition;
        Frames(1 / 60f);
        Assert.False(gc.player.IsAlive());
        // The results panel must still be closed at 2.9 s and open by 3.1 s after death.
        Frames(2.9f);
        Assert.False(gc.resultPanel.activeSelf);
        Frames(0.2f);
        Assert.True(gc.resultPanel.activeSelf);
        Assert.False(gc.gamePanel.activeSelf);
    }

    [Fact]
    public void POLBombsEveryEnemyAndTheNextWaveStartsThreeSecondsAfterItsFinish()
    {
        Enemy enemy = Spawned(1, out GameController gc);
        gc.POLGet(gc.polLimit);
        Assert.Equal(GameController.STATE.ePOL, gc.state);
        Frames(0.6f);
        Assert.Equal(Enemy.STATE.eDEAD, enemy.state);
        Frames(1);
        // Finishing a POL adds 100 to the score on top of the kill.
        Assert.Equal((enemy.score + 100).ToString(), gc.scoreLabel.text);
        Assert.Equal(100, SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress("wave0"));
        Assert.Equal("WAVE 1", gc.waveLabel.text);
        Frames(3);
        // The wave label advances only once the 3 s after the POL finish have passed.
        Assert.Equal("WAVE 2", gc.waveLabel.text);
        Assert.Equal(GameController.STATE.ePLAY, gc.state);
    }

    [Fact]
    public void AnUpgradedItemDropsIsPickedUpAndRunsForItsTime()
    {
        // Upgrade level 1 on slot 0 is what lets POWER drop.
        PlayerPrefs.SetInt("upgrade_0", 1);
        Enemy enemy = Spawned(1, out GameController gc);
        enemy.life = gc.player.GetDamage();
        Hit(gc, enemy);
        Item item = Assert.Single(Program.Children<Item>(ItemManager.Instance), i => i.isActiveAndEnabled);
        Assert.Equal(Item.TYPE.POWER, item.type);

        gc.player.localTrans.localPosition = item.transform.localPosition;
        Frames(2 / 60f);
        Assert.False(item.isActiveAndEnabled);
        // POWER doubles damage from 1 to 2 while its 10 s run. After that, damage returns to 1.
        Assert.Equal(2, gc.player.GetDamage());
        Assert.True(ItemManager.Instance.powerSpriteRenderer.gameObject.activeSelf);
        Transform slot = ItemManager.Instance.activeItem.transform.GetChild(0);
        Assert.True(slot.gameObject.activeSelf);
        Assert.Equal("10s", slot.GetComponentInChildren<UILabel>().text);
        Frames(10);
        Assert.False(slot.gameObject.activeSelf);
        Assert.Equal(1, gc.player.GetDamage());
    }

    [Fact]
    public void TheResultsSaveTheBestCoinsAndKillsAndSuggestSomething()
    {
        // The saved kill count of 99 plus this kill reaches 100, which completes the kill0
        // achievement.
        PlayerPrefs.SetInt("killCount", 99);
        PlayerPrefs.SetInt("coinAmount", 50);
        Enemy enemy = Spawned(1, out GameController gc);
        enemy.life = gc.player.GetDamage();
        Hit(gc, enemy);
        gc.player.life = 0;
        Frames(3.2f);
        Assert.True(gc.resultPanel.activeSelf);
        Assert.Equal(enemy.score, PlayerPrefs.GetInt("bestScore"));
        // Run coins are added to the 50 already saved.
        Assert.Equal(50 + enemy.dropCoin, PlayerPrefs.GetInt("coinAmount"));
        Assert.Equal(100, PlayerPrefs.GetInt("killCount"));
        Assert.Equal(enemy.score, SA_Singleton<UM_GameServiceManager>.Instance.GetScore("ranking"));
        Assert.Equal(100, SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress("kill0"));
        Assert.Equal($"BEST:{enemy.score}", gc.resultBestLabel.text);
        Assert.Equal((50 + enemy.dropCoin).ToString(), gc.resultTotalCoinLabel.text);
        Assert.False(string.IsNullOrEmpty(gc.resultPanelDesc.text));
    }

    [Fact]
    public void RetryRestartsAfterOneSecond()
    {
        GameController gc = StartGame(Only(1));
        gc.player.life = 0;
        Frames(3.2f);
        gc.RetryBtn();
        // Retry restarts after one second: at 0.9 s the player is still dead, and at 1.1 s they
        // are alive again.
        Frames(0.9f);
        Assert.False(gc.player.IsAlive());
        Frames(0.2f);
        Assert.Equal(gc.player.maxLife, gc.player.life);
        Assert.True(gc.gamePanel.activeSelf);
        Assert.False(gc.resultPanel.activeSelf);
        Assert.Equal(GameController.STATE.ePLAY, gc.state);
    }

    [Theory]
    [InlineData(2, "upgradePanel")]
    [InlineData(7, "mainPanel")]
    [InlineData(8, "shopPanel")]
    public void TheResultButtonOpensTheLobbyOnItsPanel(int resultPanelIndex, string panel)
    {
        GameController gc = StartGame();
        gc.resultPanelIndex = resultPanelIndex;
        gc.ResultBtn();
        Frames(2 / 60f);
        Assert.Equal(panel, Assert.Single(UIController.Instance.panels, p => p.activeSelf).name);
        // Every result button resets uiIndex to 0. Index 7 also leaves character 2 saved.
        Assert.Equal(0, PlayerPrefs.GetInt("uiIndex"));
        if (resultPanelIndex == 7) Assert.Equal(2, PlayerPrefs.GetInt("character"));
    }

    [Fact]
    public void PauseAndResumeTwiceRestoreTheStateBeforeThePause()
    {
        GameController gc = StartGame();
        gc.POLGet(gc.polLimit);
        // A second Pause or Resume must change nothing more. Resume returns to ePOL, not ePLAY.
        gc.Pause();
        gc.Pause();
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(GameController.STATE.ePAUSE, gc.state);
        Assert.True(gc.pausePanel.activeSelf);
        gc.Resume();
        gc.Resume();
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(GameController.STATE.ePOL, gc.state);
        Assert.False(gc.pausePanel.activeSelf);
    }

    [Fact]
    public void UpgradeSpendsCoinsRaisesTheLevelAndRefreshesEveryItem()
    {
        PlayerPrefs.SetInt("coinAmount", 500);
        // Slot 2 at level 9 needs one upgrade to reach level 10, which shows LV.MAX.
        PlayerPrefs.SetInt("upgrade_2", 9);
        UIController ui = OpenLobby();
        UIUpgradeItem meat = ui.upgradeItems[4], magnet = ui.upgradeItems[3];
        Assert.Equal("LOCKED", meat.levelLabel.text);
        Assert.True(magnet.buyBtn.activeSelf);

        meat.Upgrade();
        // 500 − 350 = 150 is the level-0 cost of slot 4. The next level costs 225.
        Assert.Equal(350, PlayerPrefs.GetInt("coinAmount"));
        Assert.Equal(1, PlayerPrefs.GetInt("upgrade_4"));
        Assert.Equal("LV.1", meat.levelLabel.text);
        Assert.Equal("225", meat.costLabel.text);
        Assert.Equal("Heals 20% of HP", meat.descLabel.text);
        Assert.Equal("350", ui.coinLabel.text);
        // Once coins fall to 350, the magnet's buy button gives way to the more button.
        Assert.True(magnet.moreBtn.activeSelf);

        PlayerPrefs.SetInt("coinAmount", 10000);
        ui.upgradeItems[2].Upgrade();
        Assert.Equal("LV.MAX", ui.upgradeItems[2].levelLabel.text);
        Assert.Equal(100, SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress("upgrade2"));
    }

    [Fact]
    public void OptionsToggleShowTheirOffMarksAndAreSaved()
    {
        OpenLobby();
        OptionSetting option = Object.FindObjectOfType<OptionSetting>();
        option.ChangeFX();
        option.ChangeBGM();
        Assert.True(MasterAudio.MixerMuted && MasterAudio.PlaylistsMuted);
        // Both options default to 1, so a sum of 0 means both were saved as off.
        Assert.Equal(0, PlayerPrefs.GetInt("fx_option", 1) + PlayerPrefs.GetInt("bgm_option", 1));
        // Reloading the lobby checks that the off marks come back from saved prefs.
        Engine.LoadScene(1);
        option = Object.FindObjectOfType<OptionSetting>();
        Assert.True(option.fxOff.activeSelf && option.bgmOff.activeSelf);
        option.ChangeFX();
        Assert.False(MasterAudio.MixerMuted);
        Assert.False(option.fxOff.activeSelf);
    }

    [Fact]
    public void DraggingTheMovePadSetsADirectionOfAtMostOneAndReleasingCentresIt()
    {
        MovePad pad = StartGame().movePad;
        Drag(pad, new Vector3(0.3f, 0.4f));
        // A (0.3, 0.4) drag of length 0.5 still gives a direction of length exactly 1.
        Assert.Equal(1, pad.direction.magnitude, 3);
        Frames(1 / 60f);
        Assert.Equal(pad.pad.position.x + 0.06f, pad.stick.position.x, 3);
        pad.onDragEnd();
        Frames(1 / 60f);
        Assert.Equal(Vector3.zero, pad.direction);
        Assert.Equal(pad.pad.localPosition, pad.stick.localPosition);
    }
}
