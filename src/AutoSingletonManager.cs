using UnityEngine;

/// <summary>
/// Base of the game's managers. Instance is the one live T; when there is none, a GameObject
/// named after T is made to carry it.
/// </summary>
public class AutoSingletonManager<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance
    {
        get
        {
            T instance = FindObjectOfType<T>();
            if (instance == null) {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }
}
