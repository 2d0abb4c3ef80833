/*
 * Talks to the API's auth routes for login, token refresh, logout and password change. Login and
 * refresh use the public client, so no Bearer header is sent, and they turn a failing status into
 * a LoginResponse with the flag false. Logout first clears the local session through the
 * authentication state provider and then notifies the server. Password change uses the authorized
 * client. AuthRefreshTokenHandler calls RefreshTokenAsync whenever a request comes back 401, so
 * that method's result decides whether the request is retried.
 */
using DARwinAdmin.Services.Interface;
using DARwinAdmin.DTO;
using DARwinAdmin.Responses;
using System.Net.Http.Json;
using DARwinAdmin.Util;
using Microsoft.AspNetCore.Components.Authorization;

namespace DARwinAdmin.Services.Implementation
{
    public class AccountService : IAccountService
    {
        private const string AuthUrl = "api/auth";
        private HttpClientFactory httpClientFactory;
        private AuthenticationStateProvider authenticationStateProvider;

        public AccountService(HttpClientFactory _httpClientFactory, AuthenticationStateProvider _authenticationStateProvider)
        {
            httpClientFactory = _httpClientFactory;
            authenticationStateProvider = _authenticationStateProvider;
        }

        public async Task<LoginResponse> LoginAsync(LoginDTO user)
        {
            var httpClient = httpClientFactory.GetPublicClient();
            // Gives this call a ten-second limit. A timeout throws into the catch below, so the
            // caller gets the same generic failure as it does for a bad status.
            httpClient.Timeout = TimeSpan.FromSeconds(10);

            try
            {
                var UrlExtended = AuthUrl + "/login";

                var Response = await httpClient
                     .PostAsJsonAsync(UrlExtended, user);

                if (!Response.IsSuccessStatusCode)
                {
                    return new LoginResponse(false, "Error occured");
                }
                else
                {
                    // On success the server's own LoginResponse is passed through unchanged,
                    // including its flag, message and tokens.
                    return await Response.Content.ReadFromJsonAsync<LoginResponse>();
                }
            }
            catch
            {
                return new LoginResponse(false, "Error occured");
            }
        }


        public async Task<LoginResponse> RefreshTokenAsync(RefreshToken refreshToken)
        {
            // There is no try/catch here, so a network error reaches the caller, for example
            // AuthRefreshTokenHandler, as an exception.
            var result = await httpClientFactory.GetPublicClient().PostAsJsonAsync($"{AuthUrl}/refresh-token", refreshToken);
            if (!result.IsSuccessStatusCode)
                return new LoginResponse(false, "Error occured");
            
            return await result.Content.ReadFromJsonAsync<LoginResponse>();
        }

        public async Task LogoutAsync()
        {
            var session = new UserSession();
            // Both tokens are null, so the provider removes the stored session and broadcasts an
            // anonymous state before the server is called. The cast requires the registered
            // provider to be CustomAuthenticationStateProvider.
            await ((CustomAuthenticationStateProvider)authenticationStateProvider).UpdateAuthenticationState(session);
            await httpClientFactory.GetPublicClient().GetAsync($"{AuthUrl}/logout");
        }

        public async Task<bool> ChangePassword(SingleValue<string> newPassword)
        {
            var httpClient = await httpClientFactory.GetAuthorizedClient();
            var result = await httpClient.PostAsJsonAsync($"{AuthUrl}/change-password", newPassword);

            if (!result.IsSuccessStatusCode)
                return false;

            var message = await result.Content.ReadFromJsonAsync<MessageResponse>();
            // Returns true only when the status succeeded and the body's flag is set; a null body
            // gives false.
            return message != null && message.SuccessFlag;
        }
    }
}
