/*
 * Invite-a-friend result: a boolean "ok", a "message" text and an "error" text, parsed with
 * fromJson.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class InviteFriendResponse : JsonSerializable<InviteFriendResponse>
    {
        [JsonProperty("ok")]
        public bool IsValid { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("error")]
        public string ErrorMessage { get; set; }
    }
}
