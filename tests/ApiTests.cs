/*
 * Tests the API client against the test server that World runs. Each call is sent with a success
 * callback and an error callback, and World steps frames until one of them has run. The first test
 * checks the parsed results of the VOD, EPG, channel, access and wired-MAC calls. It then queries
 * the server directly for an unknown route and for a media file's content type. The second test
 * forces three kinds of failure and checks the code and message that reach the error callback.
 * Call bundles the send, the wait and the no-error check, so each call reads as one expression.
 */
using System;
using System.Linq;
using BestHTTP;
using com.ultimate.pelmerex.tv;
using Network.API;
using Xunit;

namespace Tests
{
    public class ApiTests
    {
        [Fact]
        public void CallsWithoutScreenAnswerThroughTheProxy()
        {
            using var world = new World().SignedIn();
            var genres = Call<VodGenreResponse>(world, PelmerexAPI.GetVodGenreList);
            // Assert.Equal compares sequences element by element, so the genres must arrive in
            // exactly this order.
            Assert.Equal(new[] { "Drama", "Comedy", "Documentary" }, genres.VodGenreList.Select(g => g.Name));
            var library = Call<VodLibraryResponse>(world, PelmerexAPI.GetVodLibrary);
            // Each category is flattened to "Name: movie, movie". One comparison therefore checks
            // the category order and the movie order inside each category.
            Assert.Equal(new[] { "New: The Long Road, Summer Camp", "Family: Summer Camp, Alpine Stories" },
                library.VodCategoryList.Select(c => c.Name + ": " + string.Join(", ", c.MovieList.Select(m => m.Name))));
            var found = Call<VodSearchResponse>(world, (ok, error) => PelmerexAPI.GetVodSearch("mountains", ok, error));
            // Assert.Single fails unless exactly one movie matches the search term, and that movie
            // must carry two videos.
            Assert.Equal(2, Assert.Single(found.MovieList).VideoList.Count);
            var video = Call<VodUrlDTO>(world, (ok, error) => PelmerexAPI.GetVodUrl(1302, ok, error));
            Assert.Equal(world.BaseUrl + "vod/1302.mp4", video.Url);

            // This is local midnight today in Unix seconds, because a DateTimeOffset built from
            // DateTime.Today takes the local offset.
            var from = new DateTimeOffset(DateTime.Today).ToUnixTimeSeconds();
            var epg = Call<EpgResponse>(world, (ok, error) => PelmerexAPI.GetEpg(101, "0", 1, ok, error)).EpgList;
            // The list must cover the whole local day: the first programme begins at or before
            // midnight, and the last ends at least 86400 seconds later.
            Assert.True(epg[0].Begin <= from && epg[^1].End >= from + 86400);
            // The indexed overload numbers the skipped sequence from 0, so epg[i] is the entry
            // just before e. For example, e = epg[1] is checked against epg[0].End. No gap or
            // overlap is allowed.
            Assert.All(epg.Skip(1), (e, i) => Assert.Equal(epg[i].End, e.Begin));

            var channels = Call<ChannelListWithEpgResponse>(world, PelmerexAPI.GetChannelListWithEpg).TvGroupEpgList
                .SelectMany(g => g.ChannelEpgList).ToDictionary(c => c.Id);
            Assert.NotEmpty(channels[101].Schedules[0].Program.Title);
            Assert.Empty(channels[302].Schedules);

            // The access check runs with Paid set and must report a valid subscription whose VOD
            // date is 25 days from today, in yyyy-MM-dd.
            world.Server.Paid = true;
            var access = Call<VerifyVodAccessResponse>(world, PelmerexAPI.VerifyVodAccess);
            Assert.True(access.IsValid);
            Assert.Equal(DateTime.Today.AddDays(25).ToString("yyyy-MM-dd"), access.Subscriptions.VOD);

            // The Air call takes other callback types than Call expects. Its error callback stores
            // the message in a response object, so either outcome ends the wait and the assertion
            // tells them apart.
            PelmerexAirResponse mac = null;
            PelmerexAirAPI.GetMacWired("anna", "anna123", (data, _) => mac = data,
                (code, message, _) => mac = new PelmerexAirResponse { Message = message });
            world.Until(() => mac != null, 10, "wired MAC");
            Assert.Equal("00:1A:2B:3C:4D:01", mac.Message);

            // A plain HttpClient talks to the server directly, without the client library.
            using var http = new System.Net.Http.HttpClient();
            Assert.Equal(System.Net.HttpStatusCode.NotFound, http.GetAsync(world.BaseUrl + "no/such/route").Result.StatusCode);
            // The media type must be image/png even though the file name ends in .jpg.
            Assert.Equal("image/png", http.GetAsync(world.BaseUrl + "media/sunrise.jpg").Result.Content.Headers.ContentType.MediaType);
        }

        /// <summary>A refused token, an unreachable server and an error page each reach the caller's error callback.</summary>
        [Theory]
        [InlineData("token", "401 Invalid token")]
        [InlineData("down", "408 Server connection error")]
        [InlineData("page", "502 Bad Gateway")]
        public void FailuresReachTheErrorCallback(string failure, string expected)
        {
            using var world = new World().SignedIn();
            // The expired token is set in every case. Only the token case expects the server's
            // 401; the other two fail before any token check.
            AppPrefs.SetToken("expired-token");
            // Once the server is disposed, nothing answers, and the client reports 408 with its
            // connection error message.
            if (failure == "down") world.Server.Dispose();
            // The listener is created in every case so that using disposes it, but it is started
            // only in the page case.
            using var page = new System.Net.HttpListener();
            if (failure == "page")
            {
                // A gateway in front of the server answers with an HTML error page.
                var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                // Binding to port 0 makes the OS pick a free port. Stopping the listener releases
                // that port so HttpListener can take it.
                free.Start();
                var port = ((System.Net.IPEndPoint) free.LocalEndpoint).Port;
                free.Stop();
                // Any host: the request keeps the original host in its Host header.
                page.Prefixes.Add("http://*:" + port + "/");
                page.Start();
                // Only one request is answered: status 502 with an HTML body instead of JSON.
                page.BeginGetContext(result =>
                {
                    var response = page.EndGetContext(result).Response;
                    response.StatusCode = 502;
                    response.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes("<html><body>Bad Gateway</body></html>"));
                    response.Close();
                }, null);
                // Pointing the client's proxy at the listener means the 502 page is what the
                // client receives.
                HTTPManager.Proxy = new HTTPProxy(new Uri("http://127.0.0.1:" + port + "/"));
            }
            string error = null;
            // The int cast turns the code into digits, giving "502 Bad Gateway". A success writes
            // "success", so a wrong outcome shows in the assertion message.
            PelmerexAPI.GetVodGenreList(_ => error = "success", (code, message) => error = (int) code + " " + message);
            world.Until(() => error != null, 10, "callback");
            Assert.Equal(expected, error);
        }

        /// <summary>Sends a call and steps frames until its callback ran; an error fails the test.</summary>
        private static T Call<T>(World world, Func<PelmerexAPI.PelmerexApiSuccess<T>, PelmerexAPI.PelmerexApiError, HTTPRequest> send)
        {
            // For a reference type T, result starts as null. The wait ends only when the data is
            // non-null or an error arrived.
            T result = default;
            string error = null;
            send(data => result = data, (code, message) => error = code + " " + message);
            world.Until(() => result != null || error != null, 10, typeof(T).Name);
            // The failure message carries the code and message from the error callback.
            Assert.Null(error);
            return result;
        }
    }
}
