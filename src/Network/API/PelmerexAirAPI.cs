/*
 * Calls the account service's light-rest endpoint, where the action query parameter selects the
 * operation: user lookup, products, MAC slots, sign-up or card charge. Credentials and a fixed
 * api_key are appended to each GET URL. Every result is parsed into PelmerexAirResponse and passed
 * to a non-generic success delegate; unlike PelmerexAPI, the verdict comes from the HTTP status
 * alone, not from a code in the body. The delegates take params args, which the POST helpers pass
 * through to the callbacks; SendGetRequest passes none, so GET callbacks receive an empty array.
 * Each public method returns the request it has sent.
 */
using System;
using System.Collections.Generic;
using System.Net;
using BestHTTP;
using com.ultimate.pelmerex.tv;
using Controllers.Network;
using Network.API.Dto.Request;
using UnityEngine;
using Debug = com.ultimate.pelmerex.tv.Debug;

namespace Network.API
{
    public class PelmerexAirAPI
    {
        public static readonly string DEFAULT_MAC_MOBILE_2 = "01:02:03:04:05:06";
        public static HTTPRequest CheckIfUserExists(string username, string password, 
            PelmerexApiSuccess onSuccess, PelmerexApiError onError)
        {
            // The action is already part of the base string, so the format appends the remaining
            // parameters with &. Username and password are escaped; for example, p&ss becomes
            // p%26ss.
            var uri = new Uri(string.Format("{0}&username={1}&password={2}&api_key={3}", "https://sso.tvportal.example/misc/light-rest?action=check_if_exists", Uri.EscapeDataString(username), Uri.EscapeDataString(password), "YOUR_API_KEY"));
            return SendGetRequest(uri, onSuccess, onError);
        }

        public static HTTPRequest GetProducts(string username, string password, PelmerexApiSuccess onSuccess, PelmerexApiError onError)
        {
            var uri = new Uri(string.Format("{0}&username={1}&password={2}&api_key={3}", "https://sso.tvportal.example/misc/light-rest?action=get_products", Uri.EscapeDataString(username), Uri.EscapeDataString(password), "YOUR_API_KEY"));
            return SendGetRequest(uri, onSuccess, onError);
        }

        public static HTTPRequest GetMacWired(string username, string password, PelmerexApiSuccess onSuccess, PelmerexApiError onError)
        {
            var uri = new Uri(string.Format("{0}&username={1}&password={2}&api_key={3}", "https://sso.tvportal.example/misc/light-rest?action=get_macwired", Uri.EscapeDataString(username), Uri.EscapeDataString(password), "YOUR_API_KEY"));
            return SendGetRequest(uri, onSuccess, onError);
        }
        
        public static HTTPRequest GetMacmobileOne(string username, string password, PelmerexApiSuccess onSuccess, PelmerexApiError onError)
        {
            var uri = new Uri(string.Format("{0}&username={1}&password={2}&api_key={3}", "https://sso.tvportal.example/misc/light-rest?action=get_macmobile1", Uri.EscapeDataString(username), Uri.EscapeDataString(password), "YOUR_API_KEY"));
            return SendGetRequest(uri, onSuccess, onError);
        }

        public static HTTPRequest GetMacmobileTwo(string username, string password, PelmerexApiSuccess onSuccess, PelmerexApiError onError)
        {
            var uri = new Uri(string.Format("{0}&username={1}&password={2}&api_key={3}", "https://sso.tvportal.example/misc/light-rest?action=get_macmobile2", Uri.EscapeDataString(username), Uri.EscapeDataString(password), "YOUR_API_KEY"));
            return SendGetRequest(uri, onSuccess, onError);
        }

        public static HTTPRequest SetMacmobileOne(string username, string password, string mac, PelmerexApiSuccess onSuccess, PelmerexApiError onError)
        {
            // mac is inserted as given, so it must already be query-safe; colon-separated MAC text
            // passes through unchanged, because colons are legal in a query.
            var uri = new Uri(string.Format("{0}&username={1}&password={2}&mac={3}&api_key={4}", "https://sso.tvportal.example/misc/light-rest?action=set_macmobile1", Uri.EscapeDataString(username), Uri.EscapeDataString(password), mac, "YOUR_API_KEY"));
            return SendGetRequest(uri, onSuccess, onError);
        }

        public static HTTPRequest SetMacmobileTwo(string username, string password, string mac, PelmerexApiSuccess onSuccess, PelmerexApiError onError)
        {
            var uri = new Uri(string.Format("{0}&username={1}&password={2}&mac={3}&api_key={4}", "https://sso.tvportal.example/misc/light-rest?action=set_macmobile2", Uri.EscapeDataString(username), Uri.EscapeDataString(password), mac, "YOUR_API_KEY"));
            return SendGetRequest(uri, onSuccess, onError);
        }

        /// <summary>
        /// Country is fixed to CH. Every user field is escaped, and a null field makes
        /// Uri.EscapeDataString throw ArgumentNullException before any request is sent.
        /// </summary>
        public static HTTPRequest AddUser(UserAirModel user, PelmerexApiSuccess onSuccess, PelmerexApiError onError)
        {
            var uri = new Uri(string.Format("{0}&username={1}&password={2}&email={3}&phone={4}&country=CH&api_key={5}", 
                "https://sso.tvportal.example/misc/light-rest?action=add_user",
                Uri.EscapeDataString(user.Username),
                Uri.EscapeDataString(user.Password),
                Uri.EscapeDataString(user.Email),
                Uri.EscapeDataString(user.Phone),
                "YOUR_API_KEY"));
            return SendGetRequest(uri, onSuccess, onError);
        }

        public static HTTPRequest ChargeCreditCardByEmail(string login, string firstName, string lastName, int product,
            int billingPlan, PelmerexApiSuccess onSuccess, PelmerexApiError onError)
        {
            // No parameter is escaped here, so login and both names must already be query-safe.
            var uri = new Uri(string.Format("{0}&login={1}&name_f={2}&name_l={3}&product_id={4}&billing_plan_id={5}&api_key={6}", 
                "https://sso.tvportal.example/misc/light-rest?action=mypos", login, firstName, lastName, product, billingPlan, "YOUR_API_KEY"));
            return SendGetRequest(uri, onSuccess, onError);
        }

        /// <summary>
        /// A null response means a timeout. Otherwise BestHTTP's IsSuccess gates parsing, and only
        /// status 200 reaches onSuccess; for example, a 204 still parses the body and then calls
        /// onError with status 204 and the parsed message.
        /// </summary>
        private static void HandleResponse(HTTPResponse response, PelmerexApiSuccess onSuccess, PelmerexApiError onError, params object[] args)
        {
            if (response == null)
            {
                onError(HttpStatusCode.RequestTimeout, "Server connection error");
                return;
            }

            if (response.IsSuccess)
            {
                // The body is parsed before the status check because the error branch also needs
                // its Message.
                var airResponse = JsonSerializable<PelmerexAirResponse>.fromJson(response.DataAsText);
                if (response.StatusCode == 200)
                    onSuccess(airResponse, args);
                else
                    onError((HttpStatusCode)response.StatusCode, airResponse.Message, args);
            }
            else
            {
                onError((HttpStatusCode)response.StatusCode, response.Message, args);
            }
        }

        private static HTTPRequest SendGetRequest(Uri uri, PelmerexApiSuccess onSuccess, PelmerexApiError onError)
        {
            // The URL is logged through the app's own Debug wrapper before the request is built.
            Debug.LogGetRequest("Network", uri);
            var request = new HTTPRequest(uri,
                (originalRequest, response) =>
                {
                    if (originalRequest.State == HTTPRequestStates.Aborted)
                        return;

                    // No args are passed here, so the callbacks receive an empty params array.
                    HandleResponse(response, onSuccess, onError);
                });
            return request.Send();
        }

        /// <summary>
        /// In this overload for a raw body, args are captured and passed to both callbacks, which
        /// lets a caller tag a request and recognise it in the callback.
        /// </summary>
        private static HTTPRequest SendPostRequest(Uri uri, string body, PelmerexApiSuccess onSuccess, PelmerexApiError onError, params object[] args)
        {
            Debug.LogPostRequest("Network", uri, body);

            var request = new HTTPRequest(uri, HTTPMethods.Post,
                (originalRequest, response) =>
                {
                    if (originalRequest.State == HTTPRequestStates.Aborted)
                        return;

                    HandleResponse(response, onSuccess, onError, args);
                });
            request.RawData = System.Text.Encoding.UTF8.GetBytes(body);
            request.SetHeader("Content-Type", "application/json");
            return request.Send();
        }

        /// <summary>
        /// In this form overload, each dictionary entry becomes a form field through AddField; all
        /// fields must be added before Send starts the request.
        /// </summary>
        private static HTTPRequest SendPostRequest(Uri uri, Dictionary<string, string> fields, PelmerexApiSuccess onSuccess, PelmerexApiError onError, params object[] args)
        {
            Debug.LogPostRequest("Network", uri, fields);

            var request = new HTTPRequest(uri, HTTPMethods.Post,
                (originalRequest, response) =>
                {
                    if (originalRequest.State == HTTPRequestStates.Aborted)
                        return;

                    HandleResponse(response, onSuccess, onError, args);
                });

            request.SetHeader("Content-Type", "application/x-www-form-urlencoded");
            foreach (var field in fields)
            {
                request.AddField(field.Key, field.Value);
            }
            return request.Send();
        }

        public delegate void PelmerexApiError(HttpStatusCode statusCode, string message, params object[] args);

        public delegate void PelmerexApiSuccess(PelmerexAirResponse data, params object[] args);
    }
}
