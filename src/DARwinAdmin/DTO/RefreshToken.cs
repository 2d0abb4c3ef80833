/*
 * Wraps the refresh token string that RefreshTokenAsync posts as its JSON body.
 */
namespace DARwinAdmin.DTO
{
    public class RefreshToken
    {
        public string Token { get; set; }

    }
}
