/*
 * Sits in the HTTP pipeline and retries requests that come back 401 Unauthorized. Requests to the
 * login, logout and refresh-token routes pass straight through. Otherwise the request is sent
 * once, and on a 401 the handler reads the stored session. A request that carried no Bearer token
 * is resent once with the stored access token. A request whose token was rejected triggers a
 * refresh through IAccountService; the new pair is saved to local storage and the request is
 * resent with it. When there is no session or the refresh yields no token, the original 401 is
 * returned.
 */
using Blazored.LocalStorage;
using DARwinAdmin.DTO;
using DARwinAdmin.Services.Interface;
using System.Net;

namespace DARwinAdmin.Util
{
    public class AuthRefreshTokenHandler : DelegatingHandler
    {
        private HttpClientFactory httpClientFactory;
        private ILocalStorageService localStorageService;
        private IAccountService accountService;

        public AuthRefreshTokenHandler(HttpClientFactory _httpClientFactory,
            ILocalStorageService _localStorageService,
            IAccountService _accountService)
        {
            httpClientFactory = _httpClientFactory;
            localStorageService = _localStorageService;
            accountService = _accountService;
        }   

        protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // These routes are never retried here. A 401 from refresh-token therefore cannot
            // trigger another refresh. The match is a substring test on the whole absolute URI.
            if (UriContains(request, "login") || UriContains(request, "logout") || UriContains(request, "refresh-token")) 
                return await base.SendAsync(request, cancellationToken);

            var result = await base.SendAsync(request, cancellationToken);
            // Only 401 gets special handling; every other status, success or failure, is returned
            // as is.
            if (result.StatusCode == HttpStatusCode.Unauthorized)
            {
                var session = await localStorageService.GetItemAsync<UserSession>("user-session");
                // Without a stored session there is nothing to retry with, so the caller gets the
                // first 401.
                if (session == null)
                    return result;


                string authorizationHeader = string.Empty;
                try
                {
                    // A request without an Authorization header throws here. The empty catch
                    // leaves the string empty, which leads to the branch below.
                    authorizationHeader = request.Headers.Authorization.Parameter; // needs to be string
                }
                catch { }
                // The request went out without a token, for example from GetPublicClient, so it is
                // retried with the stored access token instead of refreshing.
                if (string.IsNullOrEmpty(authorizationHeader))
                {
                    request.Headers.Authorization
                        = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", session.AccessToken);

                    return await base.SendAsync(request, cancellationToken);
                }

                // A token was sent and rejected, so the stored refresh token is exchanged for a
                // new pair.
                var newAccessToken = await GetNewAccessToken(session.RefreshToken);
                // A failed refresh returns a LoginResponse with a null access token, and that
                // brings the caller back to the original 401.
                if (string.IsNullOrEmpty(newAccessToken))
                    return result;

                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", newAccessToken);
                return await base.SendAsync(request, cancellationToken);
            }
            return result;
        }

        private bool UriContains(HttpRequestMessage request, string value)
        {
            return request.RequestUri!.AbsoluteUri.Contains(value);
        }

        /// <summary>
        /// Calls RefreshTokenAsync and builds a new session from the tokens it returns, then stores
        /// that session. It returns the new access token, or null when the call gives no response
        /// object.
        /// </summary>
        private async Task<string> GetNewAccessToken(string refreshToken)
        {
            var refreshTokenResult = await accountService.RefreshTokenAsync(new RefreshToken { Token = refreshToken});
            if (refreshTokenResult is null)
                return null!;

            var session = new UserSession()
            {
                AccessToken = refreshTokenResult.AccessToken,
                RefreshToken = refreshTokenResult.RefreshToken
            };

            // The session is saved under the same key that HttpClientFactory and the
            // authentication state provider read, so clients created later carry the new token.
            await localStorageService.SetItemAsync("user-session", session);
            return refreshTokenResult.AccessToken!;
        }
    }
}
