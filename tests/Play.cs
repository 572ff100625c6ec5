// The game as the example builds it, with frames stepped and touch given as the example gives them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play
{
    static Play() => Scenes.Register();

    protected Play()
    {
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        UnityEngine.Random.InitState(1);
        SA_Singleton<UM_GameServiceManager>.Instance = new UM_GameServiceManager();
    }

    protected static void Frames(float seconds)
    {
        for (int i = 0; i < seconds * 60; i++) Engine.Step(1 / 60f);
    }

    /// <summary>Steps frames until the condition holds, for at most the seconds given.</summary>
    protected static bool Until(System.Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) Engine.Step(1 / 60f);
        return condition();
    }

    /// <summary>A sheet of count enemies of the prefab EnemyType{type} and no others.</summary>
    protected static string Only(int type, int count = 1) =>
        "{" + string.Join(",", Enumerable.Range(0, 9).Select(i => $"\"t{i}\":{(i == type - 1 ? count : 0)}")) + "}";

    /// <summary>Scene 0 until wave 1 has begun; a sheet given stands for every enemy sheet.</summary>
    protected static GameController StartGame(string sheet = null)
    {
        Engine.LoadScene(0);
        if (sheet != null) GameController.Instance.enemySheet = Enumerable.Repeat(sheet, 68).ToArray();
        Frames(2 / 60f);
        return GameController.Instance;
    }

    /// <summary>Scene 1 after its Start.</summary>
    protected static UIController OpenLobby()
    {
        Engine.LoadScene(1);
        Frames(1 / 60f);
        return UIController.Instance;
    }

    protected static List<Enemy> Enemies() => Program.Children<Enemy>(GameController.Instance).Where(e => e.isActiveAndEnabled).ToList();

    /// <summary>Wave 1 of the one enemy given, once it has spawned and moves.</summary>
    protected static Enemy Spawned(int type, out GameController gc)
    {
        gc = StartGame(Only(type));
        Frames(0.6f);
        return Assert.Single(Enemies(), e => e.state == Enemy.STATE.eMOVE);
    }

    protected static Vector3 Blade(GameController gc) => gc.player.transform.GetChild(1).GetChild(0).position;

    /// <summary>Puts the enemy on the spinning blade for one frame.</summary>
    protected static void Hit(GameController gc, Enemy enemy)
    {
        enemy.transform.localPosition = Blade(gc);
        Frames(1 / 60f);
    }

    protected static void Drag(MovePad pad, Vector3 offset)
    {
        UICamera.lastWorldPosition = pad.pad.position + offset;
        pad.onDragStart();
        pad.onDrag();
    }

    protected static List<T> Effects<T>(string name) where T : Behaviour =>
        Program.Children<T>(EffectManager.Instance).Where(e => e.isActiveAndEnabled && e.gameObject.name == name).ToList();
}
