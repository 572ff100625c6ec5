// The rules the jobs rest on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests game rules by starting scenes through the Play helpers, stepping frames and reading back
/// logs, PlayerPrefs and UI text: which enemy sheets each wave draws from, item cost, duration,
/// effect and drops, which way an enemy turns, what the result panel suggests, and when an upgrade
/// is refused. The Play constructor clears PlayerPrefs, so each test sets the keys it needs. Keys
/// read at scene start, such as upgrade_1 and coinAmount in the lobby test, are set before the
/// scene is loaded.
/// </summary>
public class RuleTests : Play
{
    [Fact]
    public void TheWaveLevelPicksTheRangeOfSheetsDrawnFrom()
    {
        // The game writes a "Wave : n, Sheet : m" line per wave to the console, so output is
        // captured here and restored in finally, even when an assertion fails.
        var log = new StringWriter();
        TextWriter console = System.Console.Out;
        System.Console.SetOut(log);
        try
        {
            GameController gc = StartGame(Only(1));
            // Wave 1 starts in StartGame, and these 22 rounds bring the logged total to the 23
            // checked below.
            for (int wave = 1; wave < 23; wave++)
            {
                gc.POLGet(gc.polLimit);
                Frames(4.6f);
            }
        }
        finally
        {
            System.Console.SetOut(console);
        }
        // Level l draws sheets from[l] to from[l+1]-1, e.g. level 2 gives 14 to 25 and level 4
        // gives 46 to 67, the last of the 68 sheets StartGame fills.
        int[] from = { 0, 7, 14, 26, 46, 68 };
        MatchCollection waves = Regex.Matches(log.ToString(), @"Wave : (\d+), Sheet : (\d+)\r?\n");
        Assert.Equal(23, waves.Count);
        foreach (Match m in waves)
        {
            int wave = int.Parse(m.Groups[1].Value), sheet = int.Parse(m.Groups[2].Value);
            // Five waves per level up to wave 20, e.g. wave 12 gives (12-1)/5 = 2; every wave past
            // 20 is level 4.
            int level = wave > 20 ? 4 : (wave - 1) / 5;
            Assert.InRange(sheet, from[level], from[level + 1] - 1);
        }
    }

    [Fact]
    public void ItemCostTimeAndEffectFollowTheLevelAndOnlyUpgradedIdleTypesDrop()
    {
        Assert.Equal(300, ItemManager.GetItemCost(Item.TYPE.POWER));
        Assert.Equal(10, ItemManager.GetItemEffectTime(Item.TYPE.MAGNET));
        Assert.Equal(0.55f, ItemManager.GetItemNextEffect(Item.TYPE.MAGNET), 4);
        // Magnet level 2 raises cost from 300 to 1200, time from 10 to 12 and next effect from
        // 0.55 to 0.58.
        PlayerPrefs.SetInt("upgrade_3", 2);
        Assert.Equal(1200, ItemManager.GetItemCost(Item.TYPE.MAGNET));
        Assert.Equal(12, ItemManager.GetItemEffectTime(Item.TYPE.MAGNET));
        Assert.Equal(0.58f, ItemManager.GetItemNextEffect(Item.TYPE.MAGNET), 4);

        GameController gc = StartGame(Only(1));
        List<Item> items = Program.Children<Item>(ItemManager.Instance);
        ItemManager.Instance.GetItem(Item.TYPE.MAGNET);
        // With upgrade_4 unset, a drop leaves no item active.
        ItemManager.Instance.DropItem(Vector3.zero);
        Assert.DoesNotContain(items, i => i.isActiveAndEnabled);

        PlayerPrefs.SetInt("upgrade_4", 2);
        // At upgrade_4 level 2, five drops give exactly one active item, and it is health.
        for (int kill = 0; kill < 5; kill++) ItemManager.Instance.DropItem(Vector3.zero);
        Assert.Equal(Item.TYPE.HEALTH, Assert.Single(items, i => i.isActiveAndEnabled).type);

        gc.player.life = 1;
        // Moving the player onto the drop at the origin collects it within a frame, healing 30% of
        // maxLife.
        gc.player.localTrans.localPosition = Vector3.zero;
        Frames(1 / 60f);
        Assert.Equal(1 + gc.player.maxLife * 0.3f, gc.player.life, 3);
        // Healing from maxLife - 1 stops at maxLife.
        gc.player.life = gc.player.maxLife - 1;
        ItemManager.Instance.GetItem(Item.TYPE.HEALTH);
        Assert.Equal(gc.player.maxLife, gc.player.life);
    }

    [Theory]
    [InlineData(170, 170, -1)]
    [InlineData(80, -170, 1)]
    public void EnemiesTurnTheShortWay(float facing, float towards, int sign)
    {
        Enemy enemy = Spawned(1, out GameController gc);
        Transform body = enemy.transform.GetChild(0);
        body.localRotation = Quaternion.Euler(new Vector3(0, 0, facing));
        enemy.RotateTo(enemy.transform.localPosition + new Vector3(Mathf.Cos(towards * Mathf.Deg2Rad), Mathf.Sin(towards * Mathf.Deg2Rad)));
        // Wraps the change into -180 to 180, e.g. 170 to 180 gives (10+540)%360-180 = 10.
        float turned = (body.eulerAngles.z - facing + 540) % 360 - 180;
        Assert.Equal(sign * enemy.spinSpeed * Time.deltaTime, turned, 3);
    }

    static void MaxAll(int upgradeLeft, bool charactersOpen)
    {
        // upgradeLeft -1 maxes all six upgrades; characters 1 and 2 are opened or closed together.
        for (int i = 0; i < 6; i++) PlayerPrefs.SetInt("upgrade_" + i, i == upgradeLeft ? 0 : 10);
        for (int i = 1; i < 3; i++) PlayerPrefs.SetInt("character_" + i, charactersOpen ? 1 : 0);
    }

    [Fact]
    public void TheResultsSuggestWhatIsLeftAndTheCoinsStillMissing()
    {
        GameController gc = StartGame();
        MaxAll(-1, true);
        gc.Result();
        Assert.Equal(8, gc.resultPanelIndex);
        Assert.Equal("WATCHING VIDEO!", gc.resultPanelTitle.text);
        Assert.Equal($"Watch ad and get {AdController.AdReward} coins!\nWatch it now!", gc.resultPanelDesc.text);

        MaxAll(-1, false);
        // Result is called again until a panel other than 8 shows.
        do gc.Result(); while (gc.resultPanelIndex == 8);
        Assert.Equal("NEW HUNTER!", gc.resultPanelTitle.text);
        Assert.EndsWith($"\n{UIController.OPEN_CHARACTER_FARE} coins left till unlock.", gc.resultPanelDesc.text);

        MaxAll(5, true);
        // 40 coins and 60 left means the first HP upgrade costs 100, so 100 coins turns the button
        // to Upgrade.
        PlayerPrefs.SetInt("coinAmount", 40);
        do gc.Result(); while (gc.resultPanelIndex != 5);
        Assert.Equal("HP MAX UP", gc.resultPanelName.text);
        Assert.Equal("Increases MAX HP.\n60 coins left till upgrade.", gc.resultPanelDesc.text);
        Assert.Equal("Check now", gc.resultPanelBtn.text);
        PlayerPrefs.SetInt("coinAmount", 100);
        do gc.Result(); while (gc.resultPanelIndex != 5);
        Assert.Equal("Upgrade", gc.resultPanelBtn.text);
    }

    [Fact]
    public void UpgradeWithTooFewCoinsOrAtLevelTenChangesNothing()
    {
        // 299 coins buy nothing for the glove, which stays LOCKED with its more button shown.
        PlayerPrefs.SetInt("coinAmount", 299);
        PlayerPrefs.SetInt("upgrade_1", 10);
        UIController ui = OpenLobby();
        UIUpgradeItem glove = ui.upgradeItems[0], shoes = ui.upgradeItems[1];
        glove.Upgrade();
        Assert.Equal(0, PlayerPrefs.GetInt("upgrade_0"));
        Assert.Equal("LOCKED", glove.levelLabel.text);
        Assert.True(glove.moreBtn.activeSelf);

        PlayerPrefs.SetInt("coinAmount", 100000);
        // Shoes at level 10 keep coins and level unchanged and show neither button.
        shoes.Upgrade();
        Assert.Equal(100000, PlayerPrefs.GetInt("coinAmount"));
        Assert.Equal(10, PlayerPrefs.GetInt("upgrade_1"));
        Assert.Equal("LV.MAX", shoes.levelLabel.text);
        Assert.False(shoes.buyBtn.activeSelf || shoes.moreBtn.activeSelf);
    }
}
