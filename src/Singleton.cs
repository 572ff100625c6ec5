using UnityEngine;

/// <summary>
///  씬에 하나뿐인 T에 접근
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {

    private static T instance;

    public static T Instance {
        get {
            // A destroyed instance compares equal to null, so the next scene's T is found again.
            if(instance == null) {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
