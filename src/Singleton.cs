using UnityEngine;

// SINGLETON - To handle the singleton pattern
// ===========================================
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// One flag for each closed generic type. Once set, Instance returns null, so no new object is
    /// created while the app is quitting.
    /// </summary>
    private static bool m_ShuttingDown = false;
    private static object m_Lock = new object();
    private static T m_Instance;

    public static T Instance
    {
        get
        {
            if (m_ShuttingDown)
            {
                return null;
            }

            lock (m_Lock)
            {
                // Uses an existing component in the scene if there is one. Otherwise it creates a
                // persistent object to hold it.
                if (m_Instance == null)
                {
                    // Search for existing instance.
                    m_Instance = (T) FindObjectOfType(typeof(T));

                    // Create new instance if one doesn't already exist.
                    if (m_Instance == null)
                    {
                        // Need to create a new GameObject to attach the singleton to.
                        var singletonObject = new GameObject();
                        m_Instance = singletonObject.AddComponent<T>();
                        singletonObject.name = typeof(T).ToString() + " (Singleton)";
                        DontDestroyOnLoad(singletonObject); // Make instance persistent.
                    }
                }
                return m_Instance;
            }
        }
    }

    public static bool InstanceCreated()
    {
        return m_Instance != null;
    }

    public static void Destroy()
    {
        if (m_Instance != null)
        {
            Destroy(m_Instance.gameObject);
            m_Instance = null;
        }
    }

    private void OnApplicationQuit()
    {
        m_ShuttingDown = true;
    }

    private void OnDestroy()
    {
        // Only the instance itself is forgotten, so the next Instance finds or creates another;
        // a destroyed duplicate changes nothing.
        if (m_Instance == this) m_Instance = null;
    }
}
