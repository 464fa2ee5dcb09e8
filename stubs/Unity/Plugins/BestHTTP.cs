// Stand-in for BestHTTP: real HTTP through one shared HttpClient; callbacks run on the player's main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityStandIn;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPProxy
    {
        public HTTPProxy(Uri address) => Address = address;
        public Uri Address { get; }
    }

    public static class HTTPManager
    {
        public static HTTPProxy Proxy { get; set; }
    }

    public class HTTPRequest
    {
        private static readonly HttpRequestOptionsKey<HTTPRequest> Owner = new HttpRequestOptionsKey<HTTPRequest>("BestHTTP");
        /// <summary>
        /// Cookies are never stored or sent here, unlike BestHTTP's cookie handling.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            UseCookies = false,
            ConnectCallback = Connect
        }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private readonly OnRequestFinishedDelegate _callback;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private List<KeyValuePair<string, string>> _fields;
        private CancellationTokenSource _cancel;
        private CancellationTokenSource _limit;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            _callback = callback;
        }

        public Uri Uri { get; }
        public HTTPMethods MethodType { get; }
        public HTTPRequestStates State { get; private set; }
        public byte[] RawData { get; set; }
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        public void SetHeader(string name, string value) => _headers[name] = value;

        public void AddField(string name, string value) => (_fields ??= new List<KeyValuePair<string, string>>()).Add(new KeyValuePair<string, string>(name, value));

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            _cancel = new CancellationTokenSource();
            var message = BuildMessage();
            Task.Run(() => RunAsync(message, _cancel.Token));
            return this;
        }

        public void Abort()
        {
            if (State != HTTPRequestStates.Processing) return;
            State = HTTPRequestStates.Aborted;
            _cancel.Cancel();
            Engine.Post(() => _callback?.Invoke(this, null));
        }

        private HttpRequestMessage BuildMessage()
        {
            var target = Uri;
            var proxy = HTTPManager.Proxy?.Address;
            if (proxy != null)
                target = new UriBuilder(Uri) { Scheme = proxy.Scheme, Host = proxy.Host, Port = proxy.Port }.Uri;
            var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), target);
            if (proxy != null) message.Headers.Host = Uri.Authority;
            message.Options.Set(Owner, this);
            var body = _fields != null
                ? Encoding.ASCII.GetBytes(string.Join("&", _fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""))))
                : RawData;
            if (body != null) message.Content = new ByteArrayContent(body);
            foreach (var (name, value) in _headers)
                if (!message.Headers.TryAddWithoutValidation(name, value))
                    message.Content?.Headers.TryAddWithoutValidation(name, value);
            if (_fields != null) message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            return message;
        }

        private async Task RunAsync(HttpRequestMessage message, CancellationToken abort)
        {
            // Timeout counts from sending, or from connecting when a new connection is made.
            var limit = _limit = CancellationTokenSource.CreateLinkedTokenSource(abort);
            limit.CancelAfter(Timeout);
            HTTPResponse response = null;
            var state = HTTPRequestStates.Finished;
            try
            {
                using var reply = await Client.SendAsync(message, limit.Token);
                var data = await reply.Content.ReadAsByteArrayAsync(limit.Token);
                response = new HTTPResponse((int)reply.StatusCode, reply.ReasonPhrase, data);
            }
            catch (Exception e)
            {
                state = e.GetBaseException() is TimeoutException ? HTTPRequestStates.ConnectionTimedOut
                    : limit.IsCancellationRequested ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
            }
            finally
            {
                message.Dispose();
            }
            if (abort.IsCancellationRequested) return;
            Engine.Post(() =>
            {
                if (State == HTTPRequestStates.Aborted) return;
                State = state;
                _callback?.Invoke(this, response);
            });
        }

        private static async ValueTask<System.IO.Stream> Connect(SocketsHttpConnectionContext context, CancellationToken token)
        {
            context.InitialRequestMessage.Options.TryGetValue(Owner, out var request);
            using var limit = CancellationTokenSource.CreateLinkedTokenSource(token);
            limit.CancelAfter(request.ConnectTimeout);
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            try
            {
                await socket.ConnectAsync(context.DnsEndPoint, limit.Token);
                request._limit.CancelAfter(request.Timeout);
                return new NetworkStream(socket, true);
            }
            catch (OperationCanceledException) when (!token.IsCancellationRequested)
            {
                socket.Dispose();
                throw new TimeoutException("Connection timed out");
            }
            catch
            {
                socket.Dispose();
                throw;
            }
        }
    }

    public class HTTPResponse
    {
        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
        }

        public int StatusCode { get; }
        public string Message { get; }
        public byte[] Data { get; }
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);

        public Texture2D DataAsTexture2D
        {
            get
            {
                var texture = new Texture2D(0, 0);
                texture.LoadImage(Data);
                return texture;
            }
        }
    }
}
