using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// A singleton that survives scene loads; a later copy destroys itself. Place it on a root object.
    /// </summary>
    public class PersistentSingleton<T> : Singleton<T> where T : MonoBehaviour
    {
        protected virtual void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
    }
}
