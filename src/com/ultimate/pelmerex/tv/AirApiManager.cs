/*
 * Runs the sign-in chain for an account and reports its outcome to an AirApiListener.
 * AuthorizeUser checks the credentials and saves them to AppPrefs. Each successful reply then
 * starts the next request in turn: the product list, the slot-one device check or claim, the
 * slot-two device check or claim, and finally PelmerexAPI.PostLogin, whose success saves the token
 * and calls OnSuccessLogin. Every later request reads username and password back from AppPrefs, so
 * the save in AuthorizeUser must come first. Each outstanding request is kept in a field so
 * AbortRequests can cancel the chain, and every request failure ends in OnRequestError.
 */
using System;
using System.Net;
using BestHTTP;
using Network.API;

namespace com.ultimate.pelmerex.tv
{
    public class AirApiManager
    {
        /// <summary>
        /// Matched as its decimal string against the comma-separated ids in the products reply.
        /// </summary>
        private const int PELMEREX_AIR_SUBSCRIPTION_ID = 48;

        /// <summary>
        /// These handles exist so AbortRequests can cancel them; each new call overwrites the
        /// handle kept before.
        /// </summary>
        private HTTPRequest _checkIfUserExistsRequest;
        private HTTPRequest _getProductsRequest;
        private HTTPRequest _getMacmobileOneRequest;
        private HTTPRequest _setMacmobileOneRequest;
        private HTTPRequest _getMacmobileTwoRequest;
        private HTTPRequest _setMacmobileTwoRequest;
        private HTTPRequest _postLoginRequest;

        /// <summary>
        /// Receives the chain's single outcome: user missing, subscription missing, error, or
        /// success.
        /// </summary>
        private AirApiListener _airApiListener;

        public AirApiManager(AirApiListener airApiListener)
        {
            _airApiListener = airApiListener;
        }

        public void AuthorizeUser(string username, string password)
        {
            // The username saved is the one in the reply, not the argument, while the saved
            // password is the argument; all later calls read both back from AppPrefs.
            _checkIfUserExistsRequest =
                PelmerexAirAPI.CheckIfUserExists(username, password, (data, args) =>
                {
                    // Status is the reply's "ok" text; Convert.ToBoolean reads "true" or "false"
                    // in any letter case.
                    var isAuthorized = Convert.ToBoolean(data.Status);
                    if (isAuthorized)
                    {
                        AppPrefs.SetUsername(data.Username);
                        AppPrefs.SetPassword(password);
                        CheckProductSubscriptions();
                    }
                    else
                    {
                        _airApiListener.OnUserNotExists();
                    }
                }, HandleRequestError);
        }

        public void AbortRequests()
        {
            // ApplicationSplashScreen calls this from OnDestroy; every handle field, started or
            // not, is passed to Utils.AbortRequest.
            Utils.AbortRequest(_checkIfUserExistsRequest);
            Utils.AbortRequest(_getProductsRequest);
            Utils.AbortRequest(_getMacmobileOneRequest);
            Utils.AbortRequest(_setMacmobileOneRequest);
            Utils.AbortRequest(_setMacmobileTwoRequest);
            Utils.AbortRequest(_getMacmobileTwoRequest);
            Utils.AbortRequest(_postLoginRequest);
        }

        private void HandleRequestError(HttpStatusCode code, string message, params object[] args)
        {
            // The HTTP status code and extra args are dropped, so the listener sees only the
            // message text.
            _airApiListener.OnRequestError(message);
        }

        private void CheckProductSubscriptions()
        {
            _getProductsRequest =
                PelmerexAirAPI.GetProducts(AppPrefs.GetUsername(), AppPrefs.GetPassword(),
                    HandleCheckProductSubscriptionsResponse, HandleRequestError);
        }

        private void HandleCheckProductSubscriptionsResponse(PelmerexAirResponse data, params object[] args)
        {
            // Example: Message "12,48,7" splits to ["12","48","7"], and IndexOf finds "48" at 1,
            // so the slot checks begin. Entries are compared as whole strings.
            var ids = data.Message.Split(',');
            var mustSubscriptionId = PELMEREX_AIR_SUBSCRIPTION_ID.ToString();

            var index = Array.IndexOf(ids, mustSubscriptionId);

            var hasSubscription = index > -1;
            if (hasSubscription)
            {
                HandleMacmobileOne();
            }
            else
            {
                _airApiListener.OnSubscriptionExpired();
            }
        }

        private void HandleMacmobileOne()
        {
            _getMacmobileOneRequest =
                PelmerexAirAPI.GetMacmobileOne(AppPrefs.GetUsername(), AppPrefs.GetPassword(),
                    HandleGetMacmobileOneResponse, HandleRequestError);
        }

        private void HandleGetMacmobileOneResponse(PelmerexAirResponse data, params object[] args)
        {
            // A false status ends the chain with the server's error text before Message is looked
            // at.
            if (!Convert.ToBoolean(data.Status))
            {
                _airApiListener.OnRequestError(data.Error);
                return;
            }

            var isMacmobileOneEmpty = string.IsNullOrEmpty(data.Message);
        
            // An empty slot one is claimed for this device.
            if (isMacmobileOneEmpty)
            {
                SetMacmobileOne();
            }
            else
            {
                // string.Equals is ordinal and case-sensitive, so the stored address must match
                // GetMacAddress character for character; any other value sends the check on to
                // slot two.
                var isMacmobileOneEqual = string.Equals(AuthUtils.GetMacAddress(), data.Message);
                if (isMacmobileOneEqual)
                {
                    PostLogin(false);
                }
                else
                {
                    HandleMacmobileTwo();
                }
            }
        }

        /// <summary>
        /// After claiming slot one, PostLogin gets false, the same flag as a slot-one login.
        /// </summary>
        private void SetMacmobileOne()
        {
            // A false status from the claim ends the chain with data.Error instead of logging in.
            _setMacmobileOneRequest =
                PelmerexAirAPI.SetMacmobileOne(AppPrefs.GetUsername(), AppPrefs.GetPassword(),
                    AuthUtils.GetMacAddress(), (data, args) =>
                    {
                        var isSuccess = Convert.ToBoolean(data.Status);
                        if (isSuccess)
                        {
                            PostLogin(false);
                        }
                        else
                        {
                            _airApiListener.OnRequestError(data.Error);
                        }
                    }, HandleRequestError);
        }

        private void HandleMacmobileTwo()
        {
            _getMacmobileTwoRequest =
                PelmerexAirAPI.GetMacmobileTwo(AppPrefs.GetUsername(), AppPrefs.GetPassword(),
                    HandleMacmobileTwoResponse, HandleRequestError);
        }

        private void HandleMacmobileTwoResponse(PelmerexAirResponse data, params object[] args)
        {
            if (!Convert.ToBoolean(data.Status))
            {
                _airApiListener.OnRequestError(data.Error);
                return;
            }

            var isMacmobileTwoEmpty = string.IsNullOrEmpty(data.Message);
            // Slot two counts as free when it is null, empty, or holds
            // PelmerexAirAPI.DEFAULT_MAC_MOBILE_2.
            var isMacmobileTwoDefault = string.Equals(data.Message, PelmerexAirAPI.DEFAULT_MAC_MOBILE_2);

            if (isMacmobileTwoEmpty || isMacmobileTwoDefault)
            {
                SetMacmobileTwo();
            }
            else
            {
                var isAuthorized = string.Equals(AuthUtils.GetMacAddress(), data.Message);
                if (isAuthorized)
                {
                    PostLogin(true);
                }
                else
                {
                    // Both slots hold addresses other than this device's, so login is refused with
                    // a fixed error string.
                    _airApiListener.OnRequestError(StringConstants.ERROR_LOGOUT_SECOND_DEVICE);
                }
            }
        }

        private void SetMacmobileTwo()
        {
            _setMacmobileTwoRequest =
                PelmerexAirAPI.SetMacmobileTwo(AppPrefs.GetUsername(), AppPrefs.GetPassword(),
                    AuthUtils.GetMacAddress(), (data, args) =>
                    {
                        var isSuccess = Convert.ToBoolean(data.Status);
                        if (isSuccess)
                        {
                            PostLogin(true);
                        }
                        else
                        {
                            _airApiListener.OnRequestError(data.Error);
                        }
                    }, HandleRequestError);
        }

        private void PostLogin(bool isMacmobileTwo)
        {
            // Uses the separate PelmerexAPI service with a body from AuthUtils; the slot flag is
            // stored only once this request succeeds, before the user info and the success
            // callback.
            _postLoginRequest=PelmerexAPI.PostLogin (AuthUtils.GetLoginRequestBody(), (data) =>
            {
                AppPrefs.SetMacmobileTwoAuthorized(isMacmobileTwo);
                SaveUserInfo(data.Data);
                _airApiListener.OnSuccessLogin();
            }, (code, message) => {
                _airApiListener.OnRequestError(message);
            });
        }

        private static void SaveUserInfo(LoginDTO loginDto)
        {
            // Marks the feed for refresh and sets a fixed feed address, then keeps the session
            // token and the media server base that CastController prefixes to channel logo paths.
            AppPrefs.SetUpdateRssFeed(true);
            AppPrefs.SetRssFeedUrl("https://rss.example/webtoprint/rss?id=18");
        
            AppPrefs.SetToken(loginDto.Token);
            AppPrefs.SetMediaServer(loginDto.MediaServerUrl);
        }
    }
}
