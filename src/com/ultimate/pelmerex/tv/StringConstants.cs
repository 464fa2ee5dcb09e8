/*
 * Holds the app's user-facing texts as compile-time constants, grouped by prefix: plan
 * descriptions, casting, downloads, errors, invites, purchases, titles and update intervals. Some
 * are format strings whose {0} the caller fills in, and some are fragments joined with a field
 * name by the caller.
 */
namespace com.ultimate.pelmerex.tv
{
    public static class StringConstants
    {
        public const string AIR_MONTHLY_DESC_LONG = "Pelmerex Air monthly plan: every channel and the TV guide on up to two devices. Billed every month, cancel at any time.";
        public const string AIR_MONTHLY_DESC_SHORT_EUR = "Monthly plan, billed in EUR";
        public const string AIR_MONTHLY_DESC_SHORT_CHF = "Monthly plan, billed in CHF";
        public const string CAST_CASTING_ON = "Casting on";
        public const string CAST_DEVICE = "device";
        public const string CAST_TITLE_ACTIVE_SESSION = "Casting session";
        public const string CAST_TITLE_INACTIVE_SESSION = "Cast to a device";
        public const string COUPON_SUBSCRIPTION_UPDATED = "Subscription extended until";
        public const string DOWNLOAD_CHANNELS = "Downloading channels...";
        public const string DOWNLOAD_CHANNELS_SCHEDULE = "Downloading the TV guide...";
        public const string ERROR_FILL_USERNAME_PASSWORD = "Please sign in with your username and password first.";
        /// <summary>
        /// A fragment: InviteFriendsPanel appends " e-mail" to it, giving "Invalid e-mail".
        /// </summary>
        public const string ERROR_INVALID_FIELD = "Invalid";
        public const string ERROR_INVALID_USERNAME_PASSWORD = "Invalid username or password.";
        public const string ERROR_LOGOUT_SECOND_DEVICE = "This account is already in use on two devices. Log out on one of them and try again.";
        public const string ERROR_NOT_IMPLEMENTED = "Not available yet.";
        public const string ERROR_REQUIRED_FIELD = "is required";
        public const string ERROR_TV_GUIDE_UNAVAILABLE = "The TV guide is not available right now.";
        public const string ERROR_TV_PLAYER_UNAVAILABLE = "The channels are not loaded yet. Please try again.";
        public const string ERROR_VERIFY_ACCOUNT = "Please verify your account first.";
        /// <summary>
        /// A format string; InviteFriendsPanel puts the server's day count in {0}, so 5 gives "Free
        /// days earned: 5".
        /// </summary>
        public const string INVITE_FRIENDS_DAYS = "Free days earned: {0}";
        public const string NOT_AVAILABLE_FOR_NOW = "Not available for now";
        /// <summary>
        /// A format string whose {0} is filled in by the caller.
        /// </summary>
        public const string PLAN_CHOICE_DESC = "Choose your plan. The receipt is sent to {0}.";
        public const string PURCHASE_TERMS_OF_USE = "By subscribing you accept the terms of use. The subscription renews every month until you cancel it.";
        public const string TITLE_ERROR_DIALOG = "Error";
        public const string TITLE_HELP = "Help";
        public const string TITLE_MY_ACCOUNT = "My account";
        public const string UPDATE_INTERVAL_DISABLED = "Disabled";
        public const string UPDATE_INTERVAL_HOURS = "hours";
        public const string WELCOME_TITLE = "Welcome!";
    }
}
