/*
 * Carries a user's profile, login data, company link and trial settings between the client and the
 * API, as read by UserService.
 */
namespace DARwinAdmin.DTO
{
    public class UserDTO
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool Active { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int CompanyId { get; set; }
        public CompanyDTO Company { get; set; }
        public int NumberOfUploads { get; set; }
        public int? TrialId { get; set; }
        public bool IsTrial { get; set; }
        /// <summary>
        /// These defaults apply when the incoming JSON lacks a field: expiration becomes the moment
        /// of creation in UTC, and the upload limit becomes 3.
        /// </summary>
        public DateTime TrialExpirationDate { get; set; } = DateTime.UtcNow;
        public int MaxAllowedUploads { get; set; } = 3;
    }
}
