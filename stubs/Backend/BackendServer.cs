// Stands in for the app's backend: the IPTV API, the account and billing service, coupons, the app
// catalogue, the news feed and the media feed, served by path from data.json whatever the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Backend
{
    public sealed class BackendServer : IDisposable
    {
        private const string AIR_PRODUCT = "48";
        private const long DAY = 86400;

        private static readonly byte[] _png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNoaGgAAAMEAYFL09IQAAAAAElFTkSuQmCC");
        private static readonly byte[] _mp4 = Encoding.ASCII.GetBytes("\0\0\0\u0014ftypisom\0\0\u0002\0isom");

        private readonly JsonObject _data;
        private readonly JsonArray _accounts;
        private readonly object _lock = new object();
        private WebApplication _app;
        private string _base;

        public BackendServer(string dataFile = null)
        {
            var path = dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            _data = JsonNode.Parse(File.ReadAllText(path)).AsObject();
            _accounts = _data["accounts"].AsArray();
        }

        internal bool Paid { get; set; }

        public string Start()
        {
            return Start("http://127.0.0.1:0/");
        }

        internal string Start(string url)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = new string[0] });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            builder.Services.AddSingleton<IHostLifetime, QuietLifetime>();
            _app = builder.Build();
            _app.Run(Handle);
            _app.StartAsync().GetAwaiter().GetResult();
            var addresses = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>();
            _base = addresses.Addresses.First().TrimEnd('/');
            return _base + "/";
        }

        public void Dispose()
        {
            if (_app == null) return;
            _app.StopAsync().GetAwaiter().GetResult();
            _app.DisposeAsync().AsTask().GetAwaiter().GetResult();
            _app = null;
        }

        private async Task Handle(HttpContext context)
        {
            var request = context.Request;
            var body = HttpMethods.IsPost(request.Method) ? await new StreamReader(request.Body).ReadToEndAsync() : null;
            Reply reply;
            lock (_lock)
            {
                reply = Route(request.Path.Value ?? "/", key => request.Query[key].ToString(), body);
            }
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.Type;
            context.Response.ContentLength = reply.Body.Length;
            await context.Response.Body.WriteAsync(reply.Body);
        }

        private Reply Route(string path, Func<string, string> query, string body)
        {
            if (path.StartsWith("/api/v1/"))
                return Api(path.Substring(8), query, body);

            switch (path.TrimEnd('/'))
            {
                case "/misc/light-rest": return Json(LightRest(query));
                case "/inviteair/ajax/days": return Json(InviteDays(query));
                case "/inviteair/ajax": return Json(Invite(query));
                case "/api/check-access/by-login-pass": return Json(CheckAccess(query));
                case "/asc/send": return Json(Coupon(query));
                case "/json/8090.json": return Json(new JsonObject { ["apps"] = Each(_data["apps"], Application) });
                case "/feed": return Rss(_data["news"].AsArray().Select(n => "<title>" + SecurityElement.Escape((string) n) + "</title>"));
                case "/webtoprint/rss": return Rss(_data["media"].AsArray().Select(MediaItem));
            }

            // Only the folders the data hands out files in: logos, posters, thumbnails and feed media, videos.
            var folder = path.Substring(0, path.LastIndexOf('/') + 1);
            // Any file name inside these folders is answered, even if no such file exists, and
            // every answer in a folder uses the same fixed bytes. Any other folder gets 404.
            if (path.EndsWith(".mp4") && (folder == "/media/" || folder == "/vod/")) return new Reply(200, "video/mp4", _mp4);
            if (folder == "/logos/" || folder == "/posters/" || folder == "/media/") return new Reply(200, "image/png", _png);
            return new Reply(404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
        }

        #region IPTV API

        private Reply Api(string name, Func<string, string> query, string body)
        {
            if (name == "login")
            {
                var login = body == null ? null : JsonNode.Parse(body);
                var found = login == null ? null : Find((string) login["login"], (string) login["pass"]);
                return found == null
                    ? Envelope(401, "Invalid login or password", null)
                    : Envelope(200, "OK", new JsonObject { ["data"] = LoginData(found) });
            }

            var token = query("token");
            if (!_accounts.Any(a => Text(a, "token") == token))
                return Envelope(401, "Invalid token", null);

            var channel = Channels().FirstOrDefault(c => Number(c, "id").ToString() == query("cid"));
            switch (name)
            {
                case "channel_list":
                    return Ok("data", Each(_data["groups"], g => Group(g, "channel", new JsonObject { ["data"] = Each(g["channels"], Channel) })));
                case "channel_listwithepg":
                    return Ok("tvgroups", Each(_data["groups"], g => Group(g, "channels", Each(g["channels"], ChannelWithSchedules))));
                case "channel_url":
                    return channel == null
                        ? Envelope(404, "Channel not found", null)
                        : Envelope(200, "OK", new JsonObject { ["url"] = _base + "/live/" + Number(channel, "id") + ".m3u8" });
                case "epg":
                    if (channel == null) return Envelope(404, "Channel not found", null);
                    var from = Unix(Day(query("day")));
                    var range = int.TryParse(query("range"), out var days) ? Math.Max(days, 1) : 1;
                    return Ok("data", new JsonArray(Programmes(channel, from, from + range * DAY).ToArray()));
                case "epgall":
                    return Ok("data", new JsonArray(Channels().Select(c => (JsonNode) new JsonObject
                    {
                        ["id"] = Number(c, "id"),
                        ["channel_id"] = Number(c, "id"),
                        ["name"] = Text(c, "name"),
                        ["epg"] = new JsonArray(Programmes(c, long.MinValue, long.MaxValue).ToArray())
                    }).ToArray()));
                case "vod_genres":
                    return Ok("data", _data["genres"].DeepClone());
                case "vod_library":
                    return Ok("vodlibrary", Each(_data["categories"], c => new JsonObject
                    {
                        ["id"] = Number(c, "id"),
                        ["position"] = Number(c, "position"),
                        ["name"] = Text(c, "name"),
                        ["movies"] = new JsonArray(Movies(m => InCategory(m, Number(c, "id"))).ToArray())
                    }));
                case "vod_search":
                    var keyword = query("keyword");
                    return Ok("vodlibrary", new JsonArray(Movies(m => new[] { "name", "description", "director", "actors" }
                        .Any(k => Text(m, k).Contains(keyword, StringComparison.OrdinalIgnoreCase))).ToArray()));
                case "vod_url":
                    var video = _data["movies"].AsArray().SelectMany(m => m["videos"].AsArray())
                        .FirstOrDefault(v => Number(v, "id").ToString() == query("fid"));
                    return video == null
                        ? Envelope(404, "Video not found", null)
                        : Envelope(200, "OK", new JsonObject
                        {
                            ["url"] = _base + "/vod/" + Number(video, "id") + "." + Text(video, "format"),
                            ["format"] = Text(video, "format")
                        });
            }

            return Envelope(404, "Unknown request", null);
        }

        private JsonObject LoginData(JsonNode account)
        {
            // Every server address in the login reply points back to this one server. The package
            // dates are counted from today using the account's expires day count: expires 10 gives
            // packagebegins 20 days ago and packageexpires 10 days ahead.
            return new JsonObject
            {
                ["token"] = Text(account, "token"),
                ["backupserver"] = _base,
                ["mediaserver"] = _base,
                ["epgserver"] = _base,
                ["login"] = Text(account, "username"),
                ["status"] = Number(account, "expires") >= 0 ? "active" : "expired",
                ["firstname"] = Text(account, "firstname"),
                ["lastname"] = Text(account, "lastname"),
                ["region"] = Text(account, "region"),
                ["packagename"] = Text(account, "package"),
                ["packagebegins"] = Date(Number(account, "expires") - 30),
                ["packageexpires"] = Date(Number(account, "expires")),
                ["rss"] = _base + "/webtoprint/rss?id=18"
            };
        }

        private JsonObject Group(JsonNode group, string key, JsonNode channels)
        {
            return new JsonObject
            {
                ["id"] = Number(group, "id"),
                ["position"] = Number(group, "position"),
                ["name"] = Text(group, "name"),
                ["logo"] = "/logos/group" + Number(group, "id") + ".png",
                [key] = channels
            };
        }

        private static JsonObject Channel(JsonNode channel)
        {
            var logo = "/logos/" + Number(channel, "id") + ".png";
            return new JsonObject
            {
                ["id"] = Number(channel, "id"),
                ["channel_id"] = Number(channel, "id"),
                ["position"] = Number(channel, "position"),
                ["name"] = Text(channel, "name"),
                ["logo"] = logo,
                ["logo2"] = logo,
                ["protected"] = (bool) channel["protected"],
                ["has_epg"] = (bool) channel["epg"]
            };
        }

        private JsonObject ChannelWithSchedules(JsonNode channel)
        {
            var result = Channel(channel);
            result.Remove("logo2");
            result.Remove("has_epg");
            result["epg"] = (bool) channel["epg"];
            var now = DateTimeOffset.Now.ToUnixTimeSeconds();
            result["schedules"] = new JsonArray(Programmes(channel, now, now + 3 * 3600).Select(p => (JsonNode) new JsonObject
            {
                ["begin"] = Local((long) p["begin"]),
                ["end"] = Local((long) p["end"]),
                ["duration"] = (int) p["duration"],
                ["program"] = new JsonObject { ["title"] = Text(p, "title"), ["description"] = Text(p, "description") }
            }).ToArray());
            return result;
        }

        /// <summary>
        /// The templates are laid out back to back from yesterday's local midnight over four days,
        /// each channel starting at its own template; only programmes overlapping [from, to) are kept.
        /// </summary>
        private IEnumerable<JsonNode> Programmes(JsonNode channel, long from, long to)
        {
            // The guide is generated from the programme templates rather than stored per channel.
            // With three templates and a channel at position 4, the channel's first programme uses
            // template 1 (4 % 3), then templates 2, 0 and so on, each starting where the last
            // ended.
            if (!(bool) channel["epg"]) yield break;
            var templates = _data["programmes"].AsArray();
            var index = Number(channel, "position");
            var end = Unix(DateTime.Today.AddDays(3));
            for (var begin = Unix(DateTime.Today.AddDays(-1)); begin < end && begin < to; index++)
            {
                var template = templates[index % templates.Count];
                var duration = Number(template, "minutes") * 60;
                if (begin + duration > from)
                    yield return new JsonObject
                    {
                        ["title"] = Text(template, "title"),
                        ["description"] = Text(template, "description"),
                        ["begin"] = begin,
                        ["end"] = begin + duration,
                        ["duration"] = duration
                    };
                begin += duration;
            }
        }

        private IEnumerable<JsonNode> Movies(Func<JsonNode, bool> filter)
        {
            foreach (var movie in _data["movies"].AsArray().Where(filter))
            {
                var result = movie.DeepClone().AsObject();
                result["poster"] = _base + "/posters/" + Number(movie, "id") + ".png";
                result["vodcategories"] = new JsonArray(_data["categories"].AsArray().Where(c => InCategory(movie, Number(c, "id"))).Select(c => c.DeepClone()).ToArray());
                yield return result;
            }
        }

        private static bool InCategory(JsonNode movie, int categoryId)
        {
            return movie["vodcategories"].AsArray().Any(id => (int) id == categoryId);
        }

        private IEnumerable<JsonNode> Channels()
        {
            return _data["groups"].AsArray().SelectMany(g => g["channels"].AsArray());
        }

        #endregion

        #region Account service

        private JsonObject LightRest(Func<string, string> query)
        {
            var action = query("action");
            if (action == "add_user") return AddUser(query);
            if (action == "mypos") return Charge(query);

            var account = Find(query("username"), query("password"));
            if (account == null) return Air(false, "", "Invalid username or password");

            switch (action)
            {
                case "check_if_exists":
                    var reply = Air(true, "User exists", null);
                    reply["username"] = Text(account, "username");
                    return reply;
                case "get_products":
                    return Air(true, string.Join(",", Products(account)), null);
                case "get_macwired":
                case "get_macmobile1":
                case "get_macmobile2":
                    return Air(true, Text(account, action.Substring(4)), null);
                case "set_macmobile1":
                case "set_macmobile2":
                    var mac = query("mac");
                    if (mac == "") return Air(false, "", "MAC address is missing");
                    account[action.Substring(4)] = mac;
                    return Air(true, mac, null);
            }

            return Air(false, "", "Unknown action");
        }

        private JsonObject AddUser(Func<string, string> query)
        {
            var username = query("username");
            var email = query("email");
            if (username == "" || query("password") == "" || email == "")
                return Air(false, "", "Username, password and e-mail are required");
            if (_accounts.Any(a => Same(Text(a, "username"), username)))
                return Air(false, "", "Username already exists");
            if (_accounts.Any(a => Same(Text(a, "email"), email)))
                return Air(false, "", "E-mail is already registered");

            // Accounts live only in memory, because data.json is read once in the constructor and
            // never written back. New users, stored MACs and invitations are therefore lost when
            // the server is disposed.
            _accounts.Add(new JsonObject
            {
                ["username"] = username,
                ["email"] = email,
                ["password"] = query("password"),
                ["phone"] = query("phone"),
                ["firstname"] = "",
                ["lastname"] = "",
                ["region"] = query("country"),
                ["package"] = "",
                ["products"] = "",
                ["expires"] = -1,
                ["macwired"] = "",
                ["macmobile1"] = "",
                ["macmobile2"] = "",
                ["token"] = Guid.NewGuid().ToString("N"),
                ["days"] = 0
            });
            var reply = Air(true, "User created", null);
            reply["username"] = username;
            return reply;
        }

        private JsonObject Charge(Func<string, string> query)
        {
            var account = _accounts.FirstOrDefault(a => Same(Text(a, "username"), query("login")) || Same(Text(a, "email"), query("login")));
            if (account == null) return Air(false, "", "Unknown user");
            if (query("name_f") == "" || query("name_l") == "") return Air(false, "", "First and last name are required");
            // No card is charged or checked here. Whether a payment goes through depends only on
            // the Paid switch, and every decline carries the same fixed card error, whatever names
            // or card details the request holds.
            if (!Paid)
            {
                var reply = Air(false, "", "Payment declined");
                reply["stripe_error"] = "Your card was declined.";
                return reply;
            }

            Extend(account);
            return Air(true, "Payment accepted", null);
        }

        private JsonObject Coupon(Func<string, string> query)
        {
            var account = Find(query("username"), query("password"));
            if (account == null) return new JsonObject { ["ok"] = false, ["error"] = "Invalid username or password" };
            // The coupon code is never looked up. Any code that is not blank is accepted while
            // Paid is set, none is accepted otherwise, and each accepted one extends the account
            // by 30 days.
            if (!Paid || query("coupon").Trim() == "") return new JsonObject { ["ok"] = false, ["error"] = "Invalid coupon code" };

            Extend(account);
            return new JsonObject { ["ok"] = true, ["date"] = Date(Number(account, "expires")) };
        }

        private JsonObject CheckAccess(Func<string, string> query)
        {
            var account = Find(query("login"), query("pass"));
            if (account == null || !Products(account).Contains(AIR_PRODUCT) || Number(account, "expires") < 0)
                return new JsonObject { ["ok"] = false };
            return new JsonObject { ["ok"] = true, ["subscriptions"] = new JsonObject { ["2"] = Date(Number(account, "expires")) } };
        }

        private JsonObject InviteDays(Func<string, string> query)
        {
            var account = Find(query("username"), query("password"));
            if (account == null) return new JsonObject { ["ok"] = false, ["error"] = "Invalid username or password" };
            return new JsonObject { ["ok"] = true, ["name_f"] = Text(account, "firstname"), ["days"] = Number(account, "days") };
        }

        private JsonObject Invite(Func<string, string> query)
        {
            var account = Find(query("username"), query("password"));
            var email = query("email").Trim();
            string error = null;
            if (account == null)
                error = "Invalid username or password";
            else if (email.IndexOf('@') < 1 || email.LastIndexOf('.') < email.IndexOf('@'))
                error = "Invalid e-mail address";
            else if (_accounts.Any(a => Same(Text(a, "email"), email)))
                error = "This person already has an account";
            else if ((account["invitations"] ??= new JsonArray()).AsArray().Any(i => Same((string) i, email)))
                error = "You have already invited " + email;
            if (error != null) return new JsonObject { ["ok"] = false, ["error"] = error };

            account["invitations"].AsArray().Add(email);
            return new JsonObject { ["ok"] = true, ["message"] = "Invitation sent to " + email };
        }

        private JsonNode Find(string login, string password)
        {
            return _accounts.FirstOrDefault(a => (Same(Text(a, "username"), login) || Same(Text(a, "email"), login))
                                                 && Text(a, "password") == password);
        }

        /// <summary>
        /// The account's product ids; the Air subscription only while the server is paid.
        /// </summary>
        private List<string> Products(JsonNode account)
        {
            return Text(account, "products").Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Where(p => Paid || p != AIR_PRODUCT).ToList();
        }

        private static void Extend(JsonNode account)
        {
            var products = Text(account, "products").Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
            if (!products.Contains(AIR_PRODUCT)) products.Add(AIR_PRODUCT);
            account["products"] = string.Join(",", products);
            account["expires"] = Math.Max(Number(account, "expires"), 0) + 30;
        }

        private static JsonObject Air(bool ok, string message, string error)
        {
            return new JsonObject { ["ok"] = ok ? "True" : "False", ["message"] = message, ["error"] = error };
        }

        #endregion

        #region Catalogue and feeds

        private JsonNode Application(JsonNode app)
        {
            var result = app.DeepClone().AsObject();
            result["thumbnail"] = _base + Text(app, "thumbnail");
            result["apk_path"] = _base + Text(app, "apk_path");
            return result;
        }

        private string MediaItem(JsonNode name)
        {
            return "<description>" + SecurityElement.Escape("<img src=" + _base + "/media/" + (string) name + " >") + "</description>";
        }

        private static Reply Rss(IEnumerable<string> items)
        {
            var xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><rss version=\"2.0\"><channel><title>Feed</title>"
                      + string.Concat(items.Select(i => "<item>" + i + "</item>")) + "</channel></rss>";
            return new Reply(200, "application/rss+xml; charset=utf-8", Encoding.UTF8.GetBytes(xml));
        }

        #endregion

        #region Helpers

        private static Reply Json(JsonNode node, int status = 200)
        {
            return new Reply(status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(node.ToJsonString()));
        }

        private static Reply Envelope(int code, string message, JsonNode response)
        {
            return Json(new JsonObject
            {
                ["code"] = code,
                ["message"] = message,
                ["response"] = response,
                ["servertime"] = DateTimeOffset.Now.ToUnixTimeSeconds()
            }, code);
        }

        private static Reply Ok(string key, JsonNode value)
        {
            return Envelope(200, "OK", new JsonObject { [key] = value });
        }

        private static JsonArray Each(JsonNode source, Func<JsonNode, JsonNode> select)
        {
            return new JsonArray(source.AsArray().Select(select).ToArray());
        }

        private static string Text(JsonNode node, string key)
        {
            return (string) node[key] ?? "";
        }

        private static int Number(JsonNode node, string key)
        {
            return (int) node[key];
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase) && a != "";
        }

        private static DateTime Day(string day)
        {
            if (int.TryParse(day, out var offset)) return DateTime.Today.AddDays(offset);
            return DateTime.TryParse(day, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date.Date : DateTime.Today;
        }

        private static long Unix(DateTime local)
        {
            return new DateTimeOffset(local).ToUnixTimeSeconds();
        }

        private static string Local(long unix)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unix).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
        }

        private static string Date(int daysFromToday)
        {
            return DateTime.Today.AddDays(daysFromToday).ToString("yyyy-MM-dd");
        }

        private sealed record Reply(int Status, string Type, byte[] Body);

        /// <summary>
        /// Leaves Ctrl+C to the program that embeds the server.
        /// </summary>
        private sealed class QuietLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

            public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        }

        #endregion
    }
}
