/*
 * Splash scene that resumes a saved session or sends the user to sign in. Start notes the time.
 * When AuthUtils finds a token, it reruns AirApiManager.AuthorizeUser with the stored credentials;
 * otherwise it heads to the authorization scene. Each listener callback schedules its scene with
 * Invoke after whatever remains of _minimalDuration, so the splash stays up at least that long. A
 * missing user or any error clears saved data and opens authorization.
 */
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    public class ApplicationSplashScreen : MonoBehaviour, AirApiListener
    {
        [SerializeField] private float _minimalDuration = 2f;

        private AirApiManager _airApiManager;
        
        private float _beginTime;

        private void Start()
        {
            _beginTime = Time.time;

            _airApiManager = new AirApiManager(this);
            
            var hasToken = AuthUtils.IsTokenExist();
            if (hasToken)
            {
                _airApiManager.AuthorizeUser(AppPrefs.GetUsername(), AppPrefs.GetPassword());
            }
            else
            {
                Invoke(nameof(OpenAuthScene), GetInvokeDuration());
            }
        }

        private void OnDestroy()
        {
            // Cancels any sign-in requests still running when the splash is destroyed.
            _airApiManager.AbortRequests();
        }

        public void OnUserNotExists()
        {
            Invoke(nameof(OpenAuthScene), GetInvokeDuration());
        }

        public void OnSubscriptionExpired()
        {
            Invoke(nameof(OpenSubscriptionScene), GetInvokeDuration());
        }

        public void OnSuccessLogin()
        {
            Invoke(nameof(OpenMainScene), GetInvokeDuration());
        }

        public void OnRequestError(string message)
        {
            Invoke(nameof(OpenAuthScene), GetInvokeDuration());
        }

        private void OpenAuthScene()
        {
            Utils.ClearData();
            SceneNavigation.OpenAuthorizationScene();
        }

        private void OpenSubscriptionScene()
        {
            SceneNavigation.OpenSubscriptionScene();
        }

        private void OpenMainScene()
        {
            SceneNavigation.OpenMainScene();
        }

        private float GetInvokeDuration()
        {
            var currentDuration = Time.time - _beginTime;
            var remainingDuration = _minimalDuration - currentDuration;
            // Example: with _minimalDuration 2 and 0.5 s elapsed this returns 1.5; after 3 s the
            // -1 is clamped up to 0, so Invoke adds no delay.
            return Mathf.Clamp(remainingDuration, 0f, remainingDuration);
        }
    }
}
