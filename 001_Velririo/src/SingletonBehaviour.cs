using UnityEngine;

/// <summary>
/// A MonoBehaviour singleton that finds a scene instance first and creates a new GameObject only if
/// none exists.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_instance;
    public static T Instance
    {
        get
        {
            // If the instance is null, try to find an already loaded one.
            if (null == m_instance)
            {
                // FindObjectOfType skips inactive objects, so a disabled instance leads to a
                // second one being created.
                m_instance = (T)GameObject.FindObjectOfType(typeof(T));
                // Still null? Create a new one.
                if (null == m_instance)
                {
                    GameObject go = new GameObject(typeof(T).ToString());
                    m_instance = go.AddComponent<T>();
                }
            }
            return m_instance;
        }
    }

    protected virtual void OnEnable()
    {
        // if we're trying to enable it and our instance variable is already
        // set it should mean we're trying to add another instance of it
        if (null != m_instance && this != m_instance)
        {
            // Removes only the duplicate component; its GameObject stays.
            Destroy(this);
        }
    }
}
