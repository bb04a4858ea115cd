/*
 * Gives each subclass type one shared instance. The first read of Instance finds an existing T in
 * the scene, or else creates a new GameObject named after T that carries one.
 */
using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();

                if (instance == null)
                {
                    GameObject obj = new GameObject();

                    obj.name = typeof(T).Name;
                    instance = obj.AddComponent<T>();
                }
            }

            return instance;
        }
    }

    public static bool DoesExist() { return instance != null; }

    /// <summary>
    /// A subclass calls this to keep the shared instance across scene loads and to destroy any
    /// other copy of the component.
    /// </summary>
    protected void DontDestroy()
    {
        if (this == Instance)
        {
            DontDestroyOnLoad(Instance.gameObject);
        }
        else
        {
            Destroy(this);
        }
    }
}
