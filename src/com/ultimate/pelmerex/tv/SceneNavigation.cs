/*
 * Loads the three top-level scenes by name, setting the screen orientation rules for each scene
 * before it loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.ultimate.pelmerex.tv
{
    public static class SceneNavigation
    {
        private const string SCENE_NAME_MAIN = "MainScene";
        private const string SCENE_NAME_AUTH = "AuthScene";
        private const string SCENE_NAME_SUBSCRIPTION = "SubscriptionScene";

        public static void OpenMainScene()
        {
            // The main scene is locked to landscape, with portrait autorotation switched off.
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Screen.autorotateToPortrait = false;

            // LoadScene uses its default single mode, so the current scene is replaced.
            SceneManager.LoadScene(SCENE_NAME_MAIN);
        }

        public static void OpenAuthorizationScene()
        {
            // The auth and subscription scenes allow autorotation, portrait included.
            Screen.orientation = ScreenOrientation.AutoRotation;
            Screen.autorotateToPortrait = true;

            SceneManager.LoadScene(SCENE_NAME_AUTH);
        }
        
        public static void OpenSubscriptionScene()
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
            Screen.autorotateToPortrait = true;

            SceneManager.LoadScene(SCENE_NAME_SUBSCRIPTION);
        }
    }
}
