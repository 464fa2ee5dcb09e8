/*
 * Invite-a-friend days result: a boolean "ok", a name, an integer day count and an error text;
 * Name binds "name_f", not "name".
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class InviteFriendDaysResponse : JsonSerializable<InviteFriendDaysResponse>
    {
        [JsonProperty("ok")]
        public bool IsValid { get; set; }
        
        [JsonProperty("name_f")]
        public string Name { get; set; }
        
        [JsonProperty("days")]
        public int Days { get; set; }

        [JsonProperty("error")]
        public string ErrorMessage { get; set; }
    }
}
