/*
 * Company operations: list all, fetch one by id, and add or edit with each field passed
 * separately, each save reporting only success. CompanyEdit treats a null from GetCompany as not
 * found.
 */
using DARwinAdmin.DTO;

namespace DARwinAdmin.Services.Interface
{
    public interface ICompanyService
    {
        Task<List<CompanyDTO>> GetAllCompanies();
        Task<CompanyDTO> GetCompany(int companyId);
        Task<bool> AddCompany(string name, string containerName, string city, string country, string postalCode, string street, string streetNumber, bool active, bool downloadAllowed);
        Task<bool> EditCompany(int companyId, string name, string containerName, string city, string country, string postalCode, string street, string streetNumber, bool active, bool downloadAllowed);
    }
}
