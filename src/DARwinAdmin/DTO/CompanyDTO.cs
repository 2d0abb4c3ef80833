/*
 * Carries a company's identity, address and two flags between the admin client and the API.
 * CompanyService reads it from case-insensitive JSON, and it is nested in UserDTO.
 */
namespace DARwinAdmin.DTO
{
    public class CompanyDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ContainerName { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public bool Active { get; set; }
        public bool DownloadAllowed { get; set; }
    }
}
