/*
 * Sends the app's requests to the TV backend and to a few side services over BestHTTP, and reports
 * each outcome through a success delegate or an error delegate. Backend calls read the session
 * token and subsystem from AppPrefs and put them in the query string. They then go through
 * SendGetRequest or SendPostRequest, which drop aborted requests and pass the response to
 * HandleResponse; that method unwraps a PelmerexResponse envelope and treats the envelope's own
 * code as the verdict, not the HTTP status alone. The application-info, invite and access calls
 * build their requests inline, parse the body directly with no envelope, and each handle missing
 * responses and parse failures in its own way. Each public method returns the request it has
 * already sent, so callers can keep it in order to abort it.
 */
using System;
using System.Net;
using System.Text;
using com.ultimate.pelmerex.tv;
using Network.API.Dto.Response;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;

namespace Network.API
{
    public static class PelmerexAPI
    {
        /// <summary>
        /// A fixed JSON address; GetApplicationInfo fetches it without a token or subsystem.
        /// </summary>
        private static string URL_APPLICATIONS_INFO = "https://cdn.appcatalog.example/json/8090.json"; 
        
        /// <summary>
        /// This is the only backend call sent as POST: Newtonsoft serializes the request object
        /// into a UTF-8 JSON body, and no token or subsystem is attached, unlike the GET calls.
        /// </summary>
        public static HTTPRequest PostLogin(LoginRequest loginRequest, PelmerexApiSuccess<LoginResponse> onSuccess,
            PelmerexApiError onError)
        {
            var uri = new Uri(PelmerexConstants.POST_LOGIN);
            var body = JsonConvert.SerializeObject(loginRequest);

            return SendPostRequest(uri, body, onSuccess, onError);
        }
        
        /// <summary>
        /// Every GET call rereads the token and subsystem from AppPrefs at the moment it is made,
        /// so a changed token takes effect on the next request without any further setup.
        /// </summary>
        public static HTTPRequest GetChannelList(PelmerexApiSuccess<ChannelListResponse> onSuccess, PelmerexApiError onError)
        {
            string token = AppPrefs.GetToken();
            int subsystem = AppPrefs.GetSubsystem();

            // For example, with token abc and subsystem 2 this produces GET_CHANNEL_LIST followed
            // by ?token=abc&subsystem=2.
            var uri = new Uri(string.Format("{0}?token={1}&subsystem={2}", PelmerexConstants.GET_CHANNEL_LIST, token, subsystem));
            return SendGetRequest(uri, onSuccess, onError);
        }

        public static HTTPRequest GetChannelListWithEpg(PelmerexApiSuccess<ChannelListWithEpgResponse> onSuccess, PelmerexApiError onError)
        {
            var subsystem = AppPrefs.GetSubsystem();
            var token = AppPrefs.GetToken();
            var uri = new Uri(string.Format("{0}?token={1}&subsystem={2}", PelmerexConstants.GET_CHANNEL_LIST_WITH_EPG, token, subsystem));
            return SendGetRequest(uri, onSuccess, onError);
        }

        public static HTTPRequest GetChannelUrl(int channelId, bool isLog, PelmerexApiSuccess<ChannelUrlResponse> onSuccess,
            PelmerexApiError onError)
        {
            var subsystem = AppPrefs.GetSubsystem();
            var token = AppPrefs.GetToken();
            // isLog is sent as the digit 1 or 0, not as true or false.
            var uri = new Uri(string.Format("{0}?token={1}&subsystem={2}&cid={3}&log={4}", 
                PelmerexConstants.GET_CHANNEL_URL, token, subsystem, channelId, isLog ? "1" : "0"));
            return SendGetRequest(uri, onSuccess, onError);
        }

        public static HTTPRequest GetEpg(int channelId, string day, int range, PelmerexApiSuccess<EpgResponse> onSuccess,
            PelmerexApiError onError)
        {
            var subsystem = AppPrefs.GetSubsystem();
            var token = AppPrefs.GetToken();
            // day and range are placed in the query as given; day is not escaped, so it must
            // already be URL-safe.
            var uri = new Uri(string.Format("{0}?token={1}&subsystem={2}&cid={3}&day={4}&range={5}", 
                PelmerexConstants.GET_EPG, token, subsystem, channelId, day, range));
            return SendGetRequest(uri, onSuccess, onError);
        }

        public static HTTPRequest GetEpgAll(PelmerexApiSuccess<EpgAllResponse> onSuccess, PelmerexApiError onError)
        {
            var subsystem = AppPrefs.GetSubsystem();
            var token = AppPrefs.GetToken();
            var uri = new Uri(string.Format("{0}?token={1}&subsystem={2}", PelmerexConstants.GET_EPG_ALL, token, subsystem));
            return SendGetRequest(uri, onSuccess, onError);
        }

        public static HTTPRequest GetVodGenreList(PelmerexApiSuccess<VodGenreResponse> onSuccess, PelmerexApiError onError)
        {
            var subsystem = AppPrefs.GetSubsystem();
            var token = AppPrefs.GetToken();
            var uri = new Uri(string.Format("{0}?token={1}&subsystem={2}", PelmerexConstants.GET_VOD_GENRE_LIST, token, subsystem));
            return SendGetRequest(uri, onSuccess, onError);
        }

        public static HTTPRequest GetVodLibrary(PelmerexApiSuccess<VodLibraryResponse> onSuccess, PelmerexApiError onError)
        {
            var subsystem = AppPrefs.GetSubsystem();
            var token = AppPrefs.GetToken();
            var uri = new Uri(string.Format("{0}?token={1}&subsystem={2}", PelmerexConstants.GET_VOD_LIBRARY, token, subsystem));
            return SendGetRequest(uri, onSuccess, onError);
        }

        public static HTTPRequest GetVodSearch(string value, PelmerexApiSuccess<VodSearchResponse> onSuccess, PelmerexApiError onError)
        {
            var subsystem = AppPrefs.GetSubsystem();
            var token = AppPrefs.GetToken();
            // Only the keyword is escaped here: a keyword such as a&b becomes a%26b, so it cannot
            // end the parameter early.
            var uri = new Uri(string.Format("{0}?token={1}&subsystem={2}&keyword={3}", PelmerexConstants.GET_VOD_SEARCH, token, subsystem, Uri.EscapeDataString(value)));
            return SendGetRequest(uri, onSuccess, onError);
        }

        public static HTTPRequest GetVodUrl(int fileId, PelmerexApiSuccess<VodUrlDTO> onSuccess, PelmerexApiError onError)
        {
            var subsystem = AppPrefs.GetSubsystem();
            var token = AppPrefs.GetToken();
            var uri = new Uri(string.Format("{0}?token={1}&subsystem={2}&fid={3}", PelmerexConstants.GET_VOD_URL, token, subsystem, fileId));
            return SendGetRequest(uri, onSuccess, onError);
        }
        /// <summary>
        /// Unlike the backend calls, this method does not check the request state, so any null
        /// response, whatever its cause, is reported as RequestTimeout.
        /// </summary>
        public static HTTPRequest GetApplicationInfo(PelmerexApiSuccess<ApplicationResponse> onSuccess, PelmerexApiError onError)
        {
            var uri = new Uri(URL_APPLICATIONS_INFO);
            return new HTTPRequest(uri, (request, response) =>
            {
                if (response != null && response.IsSuccess)
                {
                    onSuccess(JsonSerializable<ApplicationResponse>.fromJson(response.DataAsText));
                }
                else if (response != null)
                {
                    onError((HttpStatusCode)response.StatusCode, response.Message);
                }
                else
                {
                    onError(HttpStatusCode.RequestTimeout, "Server connection error");
                }
            }).Send();
        }
        public static HTTPRequest GetInviteFriendDays(PelmerexApiSuccess<InviteFriendDaysResponse> onSuccess, PelmerexApiError onError)
        {
            // The stored credentials are escaped before they go into the query, so characters such
            // as & or + stay inside their own parameter.
            var username = Uri.EscapeDataString(AppPrefs.GetUsername());
            var password = Uri.EscapeDataString(AppPrefs.GetPassword());
            var uri = new Uri("https://sso.tvportal.example/inviteair/ajax/days?username=" + username + "&password=" + password);
            return new HTTPRequest(uri, (request, response) =>
            {
                if (response != null && response.IsSuccess)
                {
                    // The try block also wraps onSuccess, so an exception thrown by the caller's
                    // own handler is reported as InternalServerError with the generic message as
                    // well.
                    try
                    {
                        var data = JsonSerializable<InviteFriendDaysResponse>.fromJson(response.DataAsText);
                        onSuccess(data);
                    }
                    catch (Exception e)
                    {
                        onError(HttpStatusCode.InternalServerError, "Not available for now");
                    }
                }
                else if (response != null)
                {
                    onError((HttpStatusCode)response.StatusCode, response.Message);
                }
                else if (request.State != HTTPRequestStates.Aborted)
                {
                    onError(HttpStatusCode.RequestTimeout, "Server connection error");
                }
            }).Send();
        }
        
        public static HTTPRequest GetInviteFriend(string email, PelmerexApiSuccess<InviteFriendResponse> onSuccess, PelmerexApiError onError)
        {
            var username = Uri.EscapeDataString(AppPrefs.GetUsername());
            var password = Uri.EscapeDataString(AppPrefs.GetPassword());
            // The email is escaped as well; for example, a+b@x becomes a%2Bb%40x.
            var uri = new Uri($"https://sso.tvportal.example/inviteair/ajax?email={Uri.EscapeDataString(email)}&username={username}&password={password}");
            return new HTTPRequest(uri, (request, response) =>
            {
                if (response != null && response.IsSuccess)
                {
                    try
                    {
                        var data = JsonSerializable<InviteFriendResponse>.fromJson(response.DataAsText);
                        onSuccess(data);
                    }
                    catch (Exception e)
                    {
                        onError(HttpStatusCode.InternalServerError, "Not available for now");
                    }
                }
                else if (response != null)
                {
                    onError((HttpStatusCode)response.StatusCode, response.Message);
                }
                else if (request.State != HTTPRequestStates.Aborted)
                {
                    onError(HttpStatusCode.RequestTimeout, "Server connection error");
                }
            }).Send();
        }

        
        /// <summary>
        /// Username, password and coupon are placed in the query unescaped, so they must already be
        /// query-safe. When the response is null, aborted or not, neither callback runs.
        /// </summary>
        public static HTTPRequest VerifyCouponRequest(string coupon, int productId, PelmerexApiSuccess<EnterCouponResponse> onSuccess, PelmerexApiError onError)
        {
            var username = AppPrefs.GetUsername();
            var password = AppPrefs.GetPassword();
            var api_key = "YOUR_API_KEY";
            var uri = new Uri($"https://sso.coupons.example/asc/send?username={username}&password={password}&coupon={coupon}&product_id={productId}&api_key={api_key}");
            return new HTTPRequest(uri, (request, response) =>
            {
                if (response != null && response.IsSuccess)
                {
                    try
                    {
                        var data = JsonSerializable<EnterCouponResponse>.fromJson(response.DataAsText);
                        onSuccess(data);
                    }
                    catch (Exception e)
                    {
                        onError(HttpStatusCode.InternalServerError, "Not available for now");
                    }
                }
                else if (response != null)
                {
                    onError((HttpStatusCode)response.StatusCode, response.Message);
                }
            }).Send();
        }
        
        /// <summary>
        /// Same shape as VerifyCouponRequest: the credentials go in unescaped as login and pass,
        /// and only a non-null response leads to a callback.
        /// </summary>
        public static HTTPRequest VerifyVodAccess(PelmerexApiSuccess<VerifyVodAccessResponse> onSuccess, PelmerexApiError onError)
        {
            var username = AppPrefs.GetUsername();
            var password = AppPrefs.GetPassword();
            var uri = new Uri($"https://sso.tvportal.example/api/check-access/by-login-pass?login={username}&pass={password}&_key=YOUR_API_KEY");
            return new HTTPRequest(uri, (request, response) =>
            {
                if (response != null && response.IsSuccess)
                {
                    try
                    {
                        var data = JsonSerializable<VerifyVodAccessResponse>.fromJson(response.DataAsText);
                        onSuccess(data);
                    }
                    catch (Exception e)
                    {
                        onError(HttpStatusCode.InternalServerError, "Not available for now");
                    }
                }
                else if (response != null)
                {
                    onError((HttpStatusCode)response.StatusCode, response.Message);
                }
            }).Send();
        }

        /// <summary>
        /// The shared verdict for backend calls: a null response means a timeout, and success needs
        /// both a successful HTTP status and an envelope code of 200.
        /// </summary>
        private static void HandleResponse<T>(HTTPResponse response, PelmerexApiSuccess<T> onSuccess, PelmerexApiError onError)
        {
            if (response == null)
            {
                onError(HttpStatusCode.RequestTimeout, "Server connection error");
                return;
            }

            // An error page or an empty body is no envelope; it takes the error path with the
            // response's own status and message.
            PelmerexResponse<T> pelmerexResponse = null;
            try
            {
                // Only JsonException is swallowed; any other exception type thrown while parsing
                // leaves this method.
                pelmerexResponse = JsonSerializable<PelmerexResponse<T>>.fromJson(response.DataAsText);
            }
            catch (JsonException)
            {
            }

            if (response.IsSuccess && pelmerexResponse != null)
            {
                // For example, HTTP 200 with envelope code 403 calls onError(403, the envelope
                // message). onSuccess receives only the unwrapped Response, never the envelope
                // itself.
                if (pelmerexResponse.Code == 200)
                    onSuccess(pelmerexResponse.Response);
                else
                    onError((HttpStatusCode)pelmerexResponse.Code, pelmerexResponse.Message);
            }
            else
            {
                // The envelope's message is preferred; for example, HTTP 500 with no parsable body
                // reports status 500 together with response.Message.
                var errorMsg = string.IsNullOrEmpty(pelmerexResponse?.Message)
                    ? response.Message
                    : pelmerexResponse.Message;

                onError((HttpStatusCode)response.StatusCode, errorMsg);
            }
        }

        private static HTTPRequest SendGetRequest<T>(Uri uri, PelmerexApiSuccess<T> onSuccess, PelmerexApiError onError)
        {
            var request = new HTTPRequest(uri,
                (originalRequest, response) =>
                {
                    // An aborted request ends here with no callback, so cancelling through the
                    // returned request never fires onError.
                    if (originalRequest.State == HTTPRequestStates.Aborted)
                        return;

                    HandleResponse(response, onSuccess, onError);
                });
            return request.Send();
        }

        private static HTTPRequest SendPostRequest<T>(Uri uri, string body, PelmerexApiSuccess<T> onSuccess, PelmerexApiError onError)
        {
            var request = new HTTPRequest(uri, HTTPMethods.Post,
                (originalRequest, response) =>
                {
                    if (originalRequest.State == HTTPRequestStates.Aborted)
                        return;

                    HandleResponse(response, onSuccess, onError);
                });
            // RawData and the header must be set before Send, because Send starts the request.
            request.RawData = Encoding.UTF8.GetBytes(body);
            request.SetHeader("Content-Type", "application/json");
            return request.Send();
        }

        /// <summary>
        /// statusCode can carry an envelope code that is not a real HTTP status, because
        /// HandleResponse casts that code directly.
        /// </summary>
        public delegate void PelmerexApiError(HttpStatusCode statusCode, string message);

        /// <summary>
        /// T is contravariant, so a handler written for a base type can be passed where a more
        /// derived response type is expected.
        /// </summary>
        public delegate void PelmerexApiSuccess<in T>(T data);
    }
}
