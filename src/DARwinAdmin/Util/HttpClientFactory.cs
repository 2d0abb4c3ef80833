/*
 * Hands out the named "ApiClient" from IHttpClientFactory in two forms. GetAuthorizedClient
 * attaches the stored session's access token as a Bearer header. GetPublicClient strips any
 * Authorization header, for the auth routes.
 */
using Blazored.LocalStorage;
using DARwinAdmin.DTO;
using System.Net.Http.Headers;

namespace DARwinAdmin.Util
{
    public class HttpClientFactory
    {
        private IHttpClientFactory httpClientFactory;
        private ILocalStorageService localStorageService;

        public HttpClientFactory(IHttpClientFactory _httpClientFactory, ILocalStorageService _localStorageService)
        { 
            httpClientFactory = _httpClientFactory;
            localStorageService = _localStorageService;
        }

        public async Task<HttpClient> GetAuthorizedClient()
        {
            var client = httpClientFactory.CreateClient("ApiClient");

            var session = await localStorageService.GetItemAsync<UserSession>("user-session");
            // With no stored session the client goes out without a token; a resulting 401 comes
            // back unchanged from AuthRefreshTokenHandler.
            if(session is null)
                return client;

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", session.AccessToken);
            return client;
        }

        public HttpClient GetPublicClient()
        {
            var client = httpClientFactory.CreateClient("ApiClient");
            // Removing any default Authorization header makes login, refresh and logout calls go
            // out without a token.
            client.DefaultRequestHeaders.Remove("Authorization");
            return client;
        }
    }
}
