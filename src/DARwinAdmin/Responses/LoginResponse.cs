/*
 * Result of a login or token refresh; locally built failures leave both tokens null.
 */
namespace DARwinAdmin.Responses
{
    public record LoginResponse(bool SuccessFlag, string? Message = null, string? AccessToken = null, string? RefreshToken = null);

}
