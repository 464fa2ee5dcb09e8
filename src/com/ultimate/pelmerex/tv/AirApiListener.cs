namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// Receives the end of AirApiManager's sign-in chain.
    /// </summary>
    public interface AirApiListener
    {
        void OnUserNotExists();

        void OnSubscriptionExpired();

        void OnSuccessLogin();

        void OnRequestError(string message);
    }
}
