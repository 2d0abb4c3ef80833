/*
 * Holds the credentials that LoginAsync posts as JSON to the login endpoint.
 */
namespace DARwinAdmin.DTO
{
    public class LoginDTO
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
