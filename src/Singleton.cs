using UnityEngine;

/// <summary>
/// Base of the app's one-of-a-kind behaviours: Instance is the scene's T, kept across scene loads
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // a destroyed instance compares equal to null (Unity's fake null)
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance != null)
                {
                    DontDestroyOnLoad(instance.transform.root.gameObject);
                }
            }
            return instance;
        }
    }
}
