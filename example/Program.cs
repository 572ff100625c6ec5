// The start: plays the game as Unity and a finger would. It drags the move pad so that the player circles
// the arena (or heads for a dropped item), steps frames of 1/60 s and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    static readonly Dictionary<string, string> shown = new Dictionary<string, string>();
    static readonly HashSet<string> spawned = new HashSet<string>();

    static void Show(string what, string value)
    {
        if (shown.TryGetValue(what, out string last) && last == value) return;
        shown[what] = value;
        Console.WriteLine($"[{Time.frameCount / 60f,6:F1}s] {what}: {value.Replace("\n", " ")}");
    }

    static void Frame() => Engine.Step(1 / 60f);

    /// <summary>The T on each child of parent: the enemies under the GameController, the items under the ItemManager.</summary>
    public static List<T> Children<T>(Component parent) where T : Component => Enumerable.Range(0, parent.transform.childCount)
        .Select(i => parent.transform.GetChild(i).GetComponent<T>()).Where(c => c != null).ToList();

    /// <summary>Drags the pad toward a dropped item, or slowly around the arena's centre, so that enemies catch up.</summary>
    static void Drag(GameController gc)
    {
        Vector3 at = gc.player.localTrans.localPosition, centre = new Vector3(0, -0.6f);
        Item item = Children<Item>(ItemManager.Instance).FirstOrDefault(i => i.isActiveAndEnabled);
        float angle = Mathf.Atan2(at.y - centre.y, at.x - centre.x) + 0.6f;
        Vector3 target = item != null ? item.transform.localPosition : centre + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * 0.9f;
        UICamera.lastWorldPosition = gc.movePad.pad.position + (target - at).normalized * (item != null ? 0.1f : 0.03f);
        gc.movePad.onDrag();
    }

    /// <summary>Plays until the results open or, with untilItem, until an item is picked up.</summary>
    static void Play(bool untilItem)
    {
        GameController gc = GameController.Instance;
        gc.movePad.onDragStart();
        var wasActive = new HashSet<Item>();
        for (int frame = 0; frame < 60 * 300 && !gc.resultPanel.activeSelf; frame++)
        {
            if (gc.player != null) Drag(gc);
            Frame();
            Show("wave", gc.waveLabel.text + ", score " + gc.scoreLabel.text + ", coins " + gc.coinLabel.text);
            Show("health", gc.playerHealthLabel.text);
            if (gc.state == GameController.STATE.ePOL) Show("POL", gc.waveEndLabel.text);
            foreach (Enemy e in Children<Enemy>(gc).Where(e => e.state == Enemy.STATE.eSPAWN))
                if (spawned.Add(e.GetType().Name)) Console.WriteLine($"[{Time.frameCount / 60f,6:F1}s] first {e.GetType().Name} spawned");
            foreach (Item item in Children<Item>(ItemManager.Instance))
            {
                if (item.isActiveAndEnabled && wasActive.Add(item)) Show("item", item.type + " dropped");
                else if (!item.isActiveAndEnabled && wasActive.Remove(item))
                {
                    Show("item", $"{item.type} picked up; life {gc.player.life:F0}/{gc.player.maxLife:F0}, damage {gc.player.GetDamage()}");
                    if (untilItem) return;
                }
            }
        }
        gc.movePad.onDragEnd();
        Console.WriteLine($"RESULTS: {gc.resultPanelTitle.text} / {gc.resultPanelName.text} / {gc.resultPanelDesc.text.Replace("\n", " ")} [{gc.resultPanelBtn.text}]");
        Console.WriteLine($"  score {gc.resultScoreLabel.text}, {gc.resultBestLabel.text}, coins {gc.resultCoinLabel.text}, total coins {gc.resultTotalCoinLabel.text}");
    }

    public static void Main()
    {
        UnityEngine.Random.InitState(5);
        Scenes.Register();
        Engine.LoadScene(0);
        Play(false);

        Console.WriteLine("pressing the result button");
        GameController.Instance.ResultBtn();
        Frame();
        Frame();
        UIController ui = UIController.Instance;
        Console.WriteLine("lobby opened on " + ui.panels.First(p => p.activeSelf).name);
        Console.WriteLine("coins " + ui.coinLabel.text);
        // The cheapest of the items that can drop.
        UIUpgradeItem buy = ui.upgradeItems.Take(5).OrderBy(i => ItemManager.GetItemCost((Item.TYPE)i.index)).First();
        Console.WriteLine($"buying upgrade {buy.index} for {buy.costLabel.text}");
        buy.Upgrade();
        Console.WriteLine($"upgrade {buy.index}: {buy.levelLabel.text}, {buy.descLabel.text}; coins {ui.coinLabel.text}");
        OptionSetting option = UnityEngine.Object.FindObjectOfType<OptionSetting>();
        option.ChangeFX();
        Console.WriteLine("sound effects " + (option.fxOff.activeSelf ? "off" : "on"));

        Console.WriteLine("loading the game again");
        SceneManager.LoadScene(0);
        Frame();
        Play(true);
    }
}
