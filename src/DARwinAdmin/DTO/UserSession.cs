/*
 * Holds the access and refresh token pair kept in local storage under the key "user-session".
 */
namespace DARwinAdmin.DTO
{
    public class UserSession
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
