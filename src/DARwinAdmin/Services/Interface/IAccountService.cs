/*
 * Account operations: login and token refresh both return a LoginResponse, logout returns nothing,
 * and a password change reports only success.
 */
using DARwinAdmin.DTO;
using DARwinAdmin.Responses;

namespace DARwinAdmin.Services.Interface
{
    public interface IAccountService
    {
        Task<LoginResponse> LoginAsync(LoginDTO user);
        Task<LoginResponse> RefreshTokenAsync(RefreshToken refreshToken);
        Task LogoutAsync();
        Task<bool> ChangePassword(SingleValue<string> newPassword);
    }
}
