/*
 * Provides a singleton that is found in the scene or created on demand, and that exposes the main
 * color from a settings asset. Instance runs Init on first access, and MainColor loads the asset
 * from Resources the first time it is read and caches it.
 */
using UnityEngine;

public class ColorSchemeManager : MonoBehaviour
{
    private static ColorSchemeManager _instance;
    private static readonly object InitLock = new object();

    private ColorSchemeSettings _currentSettings;
    private const string SettingsName = "PelmerexAirColorScheme";

    public static ColorSchemeManager Instance
    {
        get {
            if(_instance == null)
            {
                Init();
            }
            return _instance;
        }
    }

    public Color MainColor
    {
        get
        {
            // Unity's bool conversion treats a missing asset as false, so a failed load is retried
            // on the next read.
            if(!_currentSettings)
            {
                _currentSettings = Resources.Load<ColorSchemeSettings>(SettingsName);
            }
            return _currentSettings.MainColor;
        }
    }

    private ColorSchemeManager() { }

    private static void Init()
    {
        lock(InitLock)
        {
            // ReferenceEquals skips Unity's overloaded equality, so this tests only whether a
            // reference was ever assigned.
            if (!ReferenceEquals(_instance, null))
            {
                return;
            }
            ColorSchemeManager[] instances = FindObjectsOfType<ColorSchemeManager>();
            // With duplicates, _instance stays null, so Instance returns null and the search
            // repeats on each access.
            if (instances.Length > 1)
            {
                Debug.LogError(typeof(ColorSchemeManager) + " Something went really wrong " +
                               " - there should never be more than 1 " + typeof(ColorSchemeManager) +
                               " Reopening the scene might fix it.");
                return;
            }
            if (instances.Length == 0)
            {
                GameObject managerObject = new GameObject();
                _instance = managerObject.AddComponent<ColorSchemeManager>();
                managerObject.name = "ColorSchemeManager";
                // Keeps the created manager alive across scene loads.
                DontDestroyOnLoad(managerObject);
                Debug.Log("[Singleton] An instance of " + typeof(ColorSchemeManager) +
                        " is needed in the scene, so '" + managerObject.name +
                        "' was created with DontDestroyOnLoad.");
            }
            else
            {
                _instance = instances[0];
                Debug.Log("[Singleton] Using instance already created: " +
                        _instance.gameObject.name);
            }
        }
    }
}
