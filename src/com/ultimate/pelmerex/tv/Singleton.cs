using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// The scene's one instance of T, looked up on first use and again after it is destroyed.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                return _instance;
            }
        }
    }
}
