/*
 * Holds the four account fields that PelmerexAirAPI.AddUser escapes into its query string; none
 * may be null there, because Uri.EscapeDataString rejects null.
 */
namespace Network.API.Dto.Request
{
    public class UserAirModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }

        public UserAirModel()
        {
        }

        public UserAirModel(string username, string password, string email, string phone)
        {
            Username = username;
            Password = password;
            Email = email;
            Phone = phone;
        }
    }
}
