// Stand-in for NGUI (the UI plug-in): the widgets and calls the scripts use, holding their values. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public void SetAnchor(GameObject target, int left, int bottom, int right, int top) { }

    public void SetDimensions(int w, int h) { }
}

public class UILabel : UIWidget
{
    public string text;
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UIProgressBar : MonoBehaviour
{
    public float value;
    public UIWidget backgroundWidget;
}

public class UIGrid : MonoBehaviour
{
    public List<Transform> GetChildList() => Enumerable.Range(0, transform.childCount).Select(transform.GetChild).ToList();

    public void Reposition() { }
}

public class UIPanel : MonoBehaviour { }

public class UIButton : MonoBehaviour { }

public class UIPlayTween : MonoBehaviour
{
    public void Play(bool forward) { }
}

public class UICamera : MonoBehaviour
{
    /// <summary>Where the last touch was, in world space; the host sets it as a finger moves.</summary>
    public static Vector3 lastWorldPosition;
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state) => go.SetActive(state);

    public static bool GetActive(GameObject go) => go != null && go.activeInHierarchy;

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
