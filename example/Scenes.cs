// Unity's part for the game: the prefabs, animator data and scenes that Unity would load from the
// project's assets, built in code. Art is blank placeholder sprites. The tests build the same scenes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Scenes
{
    /// <summary>Registers the prefabs by the paths the scripts load, and the builders of scene 0 and 1.</summary>
    public static void Register()
    {
        // Player prefabs 0 to 2 scale with the index: index 2 gets maxLife 40 and spinSpeed 600.
        for (int i = 0; i < 3; i++) Engine.AddPrefab("pc/Player" + i, PlayerPrefab(i));
        // The count starts at 1 because enemySize is read by prefab number; its slot 0 is never
        // used here.
        for (int i = 1; i <= 9; i++) Engine.AddPrefab("Enemy/EnemyType" + i, EnemyPrefab(i));
        // One prefab for each Item.TYPE value 0 to 4, POWER through HEALTH.
        for (int i = 0; i < 5; i++)
        {
            Item item = Add<Item>("item_" + i);
            item.type = (Item.TYPE)i;
            item.gameObject.AddComponent<SpriteRenderer>();
            Engine.AddPrefab("object/item_" + i, item.gameObject);
        }
        UIProgressBar bar = Add<UIProgressBar>("HealthBar");
        bar.gameObject.AddComponent<UIWidget>();
        // The bar's root carries its own UIWidget, and a child widget is assigned as
        // backgroundWidget.
        bar.backgroundWidget = Add<UIWidget>("background", bar.gameObject);
        Engine.AddPrefab("Prefab/HealthBar", bar.gameObject);
        EffectHit hit = Add<EffectHit>("EffectHit");
        hit.gameObject.AddComponent<SpriteRenderer>();
        hit.frame = 0.05f;
        Engine.AddPrefab("Prefab/EffectHit", hit.gameObject);
        Engine.AddPrefab("Prefab/Bullet", BulletPrefab("Bullet", 0.05f, 1));
        // Bullet and trap share BulletPrefab with atk 1. The trap's collider is twice as wide, 0.1
        // against 0.05. EffectManager.FireBullet overwrites atk for bullets, while traps keep 1.
        Engine.AddPrefab("Prefab/Trap", BulletPrefab("Trap", 0.1f, 1));
        // The builders are stored as delegates, not run here: scene 0 is the game and scene 1 the
        // lobby.
        Engine.AddScene(0, Game);
        Engine.AddScene(1, Lobby);
    }

    static GameObject Obj(string name, GameObject parent = null, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        // worldPositionStays is false, so a new child keeps its zero local position under the
        // parent and is not offset to hold a world position.
        if (parent != null) g.transform.SetParent(parent.transform, false);
        return g;
    }

    /// <summary>
    /// Makes a new named object, parented if a parent is given, and puts one T on it; callers reach
    /// the object through the component.
    /// </summary>
    static T Add<T>(string name, GameObject parent = null) where T : Component, new() => Obj(name, parent).AddComponent<T>();

    /// <summary>
    /// Colliders in these prefabs are set up by radius only.
    /// </summary>
    static void Circle(GameObject g, float radius) => g.AddComponent<Collider2D>().radius = radius;

    /// <summary>
    /// Each of the count sprites is a separate new instance.
    /// </summary>
    static List<Sprite> Blank(int count) => Enumerable.Range(0, count).Select(_ => new Sprite()).ToList();

    /// <summary>
    /// events is copied into a new list, so a later Add, as for SetTrap, changes only that state.
    /// </summary>
    static Animator.State State(float length, string next, params (float, string)[] events) =>
        new Animator.State { length = length, next = next, events = events.ToList() };

    static GameObject PlayerPrefab(int index)
    {
        Player player = Add<Player>("Player" + index);
        GameObject g = player.gameObject;
        // The "Player" tag is set after Add, which created the object Untagged.
        g.tag = "Player";
        Circle(g, 0.12f);
        // Order matters here: body becomes child 0 and weapon child 1, which Player.Awake takes as
        // the transform it spins.
        Add<SpriteRenderer>("body", g);
        // The blade sits 0.35 out from the weapon object, so turning the weapon swings the blade
        // in a circle of that radius around the player.
        GameObject blade = Obj("blade", Obj("weapon", g), "Weapon");
        blade.transform.localPosition = new Vector3(0.35f, 0);
        Circle(blade, 0.1f);
        player.index = index;
        // Player.Awake keeps this as the base that Reset multiplies by the MAX_HP upgrade.
        player.maxLife = 30 + 5 * index;
        player.moveSpeed = 1;
        player.spinSpeed = 480 + 60 * index;
        return g;
    }

    // Enemy sizes by prefab number: 1-3 and 9 chase (101) or trap (102, 4 and 9), 5 and 7 shoot (202), 6 and 8 dash (302).
    static readonly int[] enemySize = { 0, 1, 2, 3, 1, 1, 2, 2, 3, 2 };

    static GameObject EnemyPrefab(int type)
    {
        // The "Enemy" tag is what Player.OnTriggerEnter2D checks before applying enemy damage.
        GameObject g = Obj("EnemyType" + type, null, "Enemy");
        int size = enemySize[type];
        Enemy enemy;
        // The final else takes 6 and 8, the only numbers in 1 to 9 left over.
        if (type <= 3) enemy = g.AddComponent<EnemyType101>();
        else if (type == 4 || type == 9) enemy = g.AddComponent<EnemyType102>();
        else if (type == 5 || type == 7)
        {
            EnemyType202 shooter = g.AddComponent<EnemyType202>();
            // Type 5 (size 1) fires at speed 1.2 with atk 1; type 7 (size 2) fires at 1.6 with atk
            // 2.
            shooter.bulletSpeed = 0.8f + 0.4f * size;
            shooter.bulletAtk = size;
            enemy = shooter;
        }
        else
        {
            EnemyType302 dasher = g.AddComponent<EnemyType302>();
            // Type 6 (size 1) dashes at 2.0; type 8 (size 3) at 3.0.
            dasher.dashSpeed = 1.5f + 0.5f * size;
            enemy = dasher;
        }
        // Every stat follows from size. Size 1 gives maxLife 2, atk 1, moveSpeed 0.40, spinSpeed
        // 200, dropCoin 5, score 10 and a radius of 0.12. Size 3 gives maxLife 6, atk 2, moveSpeed
        // 0.30, spinSpeed 120, dropCoin 15, score 30 and a radius of 0.20.
        enemy.size = size;
        enemy.maxLife = 2 * size;
        enemy.atk = size > 2 ? 2 : 1;
        enemy.moveSpeed = 0.45f - 0.05f * size;
        enemy.spinSpeed = 240 - 40 * size;
        enemy.dropCoin = 5 * size;
        enemy.score = 10 * size;
        Circle(g, 0.08f + 0.04f * size);
        Add<SpriteRenderer>("sprite", g);
        // spawn has an AfterSpawn event at its 0.5 s end and names move as next. move and atk
        // switch on the isAtk parameter. hit and go name move after 0.2 s. death names no next
        // state and carries AfterDead at 0.4 s.
        var states = new Dictionary<string, Animator.State>
        {
            ["spawn"] = State(0.5f, "move", (0.5f, "AfterSpawn")),
            ["move"] = new Animator.State { transitions = { ("isAtk", true, "atk") } },
            ["atk"] = new Animator.State { length = 0.3f, transitions = { ("isAtk", false, "move") } },
            ["hit"] = State(0.2f, "move"),
            ["go"] = State(0.2f, "move"),
            ["death"] = State(0.4f, null, (0.4f, "AfterDead")),
        };
        // The dictionary is built fresh for each prefab, so only EnemyType102 gets SetTrap on its
        // own atk state, at that state's 0.3 s end.
        if (enemy is EnemyType102) states["atk"].events.Add((0.3f, "SetTrap"));
        g.AddComponent<Animator>().states = states;
        return g;
    }

    static GameObject BulletPrefab(string name, float radius, float atk)
    {
        Bullet bullet = Add<Bullet>(name);
        bullet.atk = atk;
        // The "Bullet" tag is what Player.OnTriggerEnter2D checks before taking atk and disabling
        // the object.
        bullet.gameObject.tag = "Bullet";
        bullet.gameObject.AddComponent<SpriteRenderer>();
        Circle(bullet.gameObject, radius);
        return bullet.gameObject;
    }

    /// <summary>68 enemy sheets: counts of the types t0-t8, the totals growing with the index.</summary>
    public static string[] Sheets() => Enumerable.Range(0, 68).Select(n =>
    {
        // Integer division makes the counts grow in steps. Sheet 0 gives 5,1,0,1,1,1,0,0,0, a
        // total of 9. Sheet 67 gives 13,7,4,4,4,4,2,2,2, a total of 42.
        int[] counts = { 5 + n / 8, 1 + n / 10, n / 14, 1 + n / 20, 1 + n / 20, 1 + n / 20, n / 26, n / 26, n / 26 };
        // Each sheet is written as JSON object text with keys t0 to t8 and whole-number values.
        return "{" + string.Join(",", counts.Select((c, i) => $"\"t{i}\":{c}")) + "}";
    }).ToArray();

    /// <summary>Scene 0, the game; everything sits at the origin, so local positions agree.</summary>
    public static void Game()
    {
        // The rectangle spans x -1.5 to 1.5 and y -2.5 to 1.3. PointIsValid accepts either
        // winding, and the start point (0, -0.6) lies inside it.
        Add<PolyNav2D>("PolyNav2D").points = new[] { new Vector2(-1.5f, -2.5f), new Vector2(1.5f, -2.5f), new Vector2(1.5f, 1.3f), new Vector2(-1.5f, 1.3f) };
        GameObject ui = Obj("UI Root");
        GameController gc = Add<GameController>("GameController");
        GameObject game = gc.gamePanel = Obj("gamePanel", ui);
        gc.pausePanel = Obj("pausePanel", ui);
        // Both panels start hidden; Program's Play loop runs until resultPanel becomes active.
        gc.pausePanel.SetActive(false);
        GameObject result = gc.resultPanel = Obj("resultPanel", ui);
        result.AddComponent<UIPlayTween>();
        result.SetActive(false);
        gc.movePad = Add<MovePad>("MovePad", game);
        gc.movePad.pad = Obj("pad", gc.movePad.gameObject).transform;
        gc.movePad.pad.localPosition = new Vector3(0, -3);
        gc.movePad.stick = Obj("stick", gc.movePad.gameObject).transform;
        gc.startPoint = Obj("startPoint").transform;
        // Player.Reset copies this world position, which equals the local one because everything
        // sits at the origin.
        gc.startPoint.localPosition = new Vector3(0, -0.6f);
        gc.playerHealthBar = Add<UIProgressBar>("playerHealthBar", game);
        gc.playerHealthLabel = Add<UILabel>("playerHealthLabel", game);
        gc.enemyHUD = Add<UIPanel>("enemyHUD", ui);
        gc.polAnimator = Add<POLAnimator>("POLAnimator");
        // One 1.5 s state with no next: Bomb fires at 0.5 s and Finish at its end.
        gc.polAnimator.gameObject.AddComponent<Animator>().states = new Dictionary<string, Animator.State>
        {
            ["POL"] = State(1.5f, null, (0.5f, "Bomb"), (1.5f, "Finish")),
        };
        gc.polProgress = Add<UIProgressBar>("polProgress", game);
        gc.polProgressAnimator = gc.polProgress.gameObject.AddComponent<Animator>();
        gc.coinLabel = Add<UILabel>("coinLabel", game);
        gc.scoreLabel = Add<UILabel>("scoreLabel", game);
        gc.waveLabel = Add<UILabel>("waveLabel", game);
        gc.waveAnimator = Add<Animator>("waveAnimator", game);
        gc.waveStartLabel = Add<UILabel>("waveStartLabel", gc.waveAnimator.gameObject);
        gc.waveEndLabel = Add<UILabel>("waveEndLabel", gc.waveAnimator.gameObject);
        gc.resultCoinLabel = Add<UILabel>("resultCoinLabel", result);
        gc.resultScoreLabel = Add<UILabel>("resultScoreLabel", result);
        gc.resultBestLabel = Add<UILabel>("resultBestLabel", result);
        gc.resultTotalCoinLabel = Add<UILabel>("resultTotalCoinLabel", result);
        gc.resultPanelTitle = Add<UILabel>("resultPanelTitle", result);
        gc.resultPanelIcon = Add<UISprite>("resultPanelIcon", result);
        gc.resultPanelName = Add<UILabel>("resultPanelName", result);
        gc.resultPanelBtn = Add<UILabel>("resultPanelBtn", result);
        gc.resultPanelDesc = Add<UILabel>("resultPanelDesc", result);
        gc.enemySheet = Sheets();

        EffectManager effects = Add<EffectManager>("EffectManager");
        effects.atkSprites = Blank(3);
        effects.hitBulletSprites = Blank(3);
        effects.polBombSprites = Blank(4);
        effects.coinSprites = Blank(3);
        effects.polFlySprites = Blank(3);

        ItemManager items = Add<ItemManager>("ItemManager");
        GameObject itemEffect = Obj("itemEffect", items.gameObject);
        itemEffect.AddComponent<SpriteRenderer>();
        itemEffect.AddComponent<Animator>().states = new Dictionary<string, Animator.State> { ["getItem"] = State(0.5f, "idle") };
        // Five sprites, one for each item prefab registered above.
        items.itemSprites = Blank(5).ToArray();
        items.powerSpriteRenderer = Add<SpriteRenderer>("powerEffect");
        items.moveSpriteRenderer = Add<SpriteRenderer>("moveEffect");
        items.spinSpriteRenderer = Add<SpriteRenderer>("spinEffect");
        items.magnetSpriteRenderer = Add<SpriteRenderer>("magnetEffect");
        items.powerEffectSprites = Blank(3).ToArray();
        items.moveEffectSprites = Blank(3).ToArray();
        items.spinEffectSprites = Blank(3).ToArray();
        items.magnetEffectSprites = Blank(3).ToArray();
        // One slot a timed item, in Item.TYPE order, each with its count-down label.
        items.activeItem = Add<UIGrid>("activeItem", game);
        // The slots are direct children of activeItem, so UIGrid.GetChildList returns them in
        // creation order, each with one UILabel child.
        for (int i = 0; i < 4; i++) Add<UILabel>("label", Obj("slot" + i, items.activeItem.gameObject));

        // AdController is found later through Singleton's FindObjectOfType, so it only has to
        // exist in the scene.
        Add<AdController>("AdController");
    }

    /// <summary>
    /// Six formats, one per upgrade item. They follow the Item.TYPE order, so index 5 is the MAX_HP
    /// bonus that Player.Reset applies.
    /// </summary>
    static readonly string[] descFormats =
    {
        "ATK +1 for {0}s", "SPD {0}% for {1}s", "RPM {0}% for {1}s", "Wider item range for {0}s", "Heals {0}% of HP", "MAX HP {0}%",
    };

    /// <summary>Scene 1, the lobby: its panels in uiIndex order, the six upgrade items and the options.</summary>
    public static void Lobby()
    {
        UIController ui = Add<UIController>("UIController");
        // UIController.Start shows panels[uiIndex - 1], so this order maps 1 to main, 2 to upgrade
        // and 3 to shop.
        ui.panels = new[] { Obj("mainPanel", ui.gameObject), Obj("upgradePanel", ui.gameObject), Obj("shopPanel", ui.gameObject) };
        ui.coinLabel = Add<UILabel>("coinLabel", ui.gameObject);
        // The upgrade item count follows descFormats, six in all; each item sits under the upgrade
        // panel with index i.
        ui.upgradeItems = descFormats.Select((format, i) =>
        {
            UIUpgradeItem item = Add<UIUpgradeItem>("upgradeItem" + i, ui.panels[1]);
            GameObject g = item.gameObject;
            item.index = i;
            item.upgradeBtn = Add<UIButton>("upgradeBtn", g);
            item.icon = Add<UISprite>("icon", g);
            item.levelLabel = Add<UILabel>("levelLabel", g);
            item.maxIcon = Obj("maxIcon", g);
            item.subjectLabel = Add<UILabel>("subjectLabel", g);
            item.descLabel = Add<UILabel>("descLabel", g);
            // The label starts with the raw format, placeholders included.
            item.descLabel.text = format;
            item.levelBar = Add<UIProgressBar>("levelBar", g);
            item.buyBtn = Obj("buyBtn", g);
            item.moreBtn = Obj("moreBtn", g);
            item.costLabel = Add<UILabel>("costLabel", g);
            item.moreCostLabel = Add<UILabel>("moreCostLabel", g);
            return item;
        }).ToArray();
        OptionSetting option = Add<OptionSetting>("OptionSetting");
        option.fxOff = Obj("fxOff", option.gameObject);
        // fxOff and bgmOff are created active, children of the OptionSetting object.
        option.bgmOff = Obj("bgmOff", option.gameObject);
    }
}
