/*
 * User operations: list all, fetch one by id, and add or edit with each field passed separately,
 * each save reporting only success. UserEdit treats a null from GetUser as not found.
 */
using DARwinAdmin.DTO;

namespace DARwinAdmin.Services.Interface
{
    public interface IUserService
    {
        Task<List<UserDTO>> GetAllUsers();
        Task<UserDTO> GetUser(int userId);
        Task<bool> AddUser(string firstName, string lastName, string email, int companyId, string username, string password, bool isTrial, bool active, DateTime trialExpirationDate, int maxAllowedUploads);
        Task<bool> EditUser(int userId, string firstName, string lastName, string email, int companyId, string username, string password, bool isTrial, bool active, DateTime trialExpirationDate, int maxAllowedUploads);
    }
}
