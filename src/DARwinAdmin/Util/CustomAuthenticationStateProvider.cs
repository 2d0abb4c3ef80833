/*
 * Supplies Blazor's authentication state from the session kept in local storage.
 * GetAuthenticationStateAsync decodes the stored access token each time and builds a principal
 * from its first NameIdentifier claim, its first Name claim and all of its Role claims.
 * UpdateAuthenticationState is the single write path. A session with both tokens is stored and
 * turned into a principal. Anything else removes the stored session, as LogoutAsync does with an
 * empty UserSession. Either way, subscribers are notified. A principal counts as signed in only
 * when at least two of those claims are present.
 */
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;
using Blazored.LocalStorage;
using DARwinAdmin.DTO;
using System.IdentityModel.Tokens.Jwt;

namespace DARwinAdmin.Util
{
    public class CustomAuthenticationStateProvider : AuthenticationStateProvider
    {
        private ILocalStorageService localStorageService;
        /// <summary>
        /// An identity created without an authentication type is unauthenticated, so this principal
        /// means "not logged in".
        /// </summary>
        private readonly ClaimsPrincipal anonymous = new ClaimsPrincipal(new ClaimsIdentity());

        public CustomAuthenticationStateProvider(ILocalStorageService _localStorageService)
        {
            localStorageService = _localStorageService;
        }


        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            var session = await localStorageService
                .GetItemAsync<UserSession>("user-session");

            if (session is null)
                return new AuthenticationState(anonymous);

            var claims = GetClaimsFromToken(session.AccessToken);
            // A token without any of the chosen claims is treated as anonymous.
            if (claims.Count == 0)
                return new AuthenticationState(anonymous);

            var claimsPrincipal = CreatePrincipalWithClaims(claims);
            return new AuthenticationState(claimsPrincipal);
        }


        public async Task UpdateAuthenticationState(UserSession? session)
        {
            // The default principal is unauthenticated; it is broadcast when either token is
            // missing.
            var claimsPrincipal = new ClaimsPrincipal();
            if(session!.AccessToken != null && session!.RefreshToken != null)
            {
                await localStorageService.SetItemAsync("user-session", session);
                var claims = GetClaimsFromToken(session.AccessToken);
                claimsPrincipal = CreatePrincipalWithClaims(claims);
            }
            else
            {
                await localStorageService.RemoveItemAsync("user-session");
            }
            // Notifying lets authorization-aware UI re-evaluate immediately instead of waiting for
            // the next state query.
            NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(claimsPrincipal)));

        }

        private List<Claim> GetClaimsFromToken(string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken))
                return new List<Claim>();

            var handler = new JwtSecurityTokenHandler();
            // This only decodes the token to read its claims. It does not check the signature or
            // the expiry, and a malformed string throws.
            var jsonToken = handler.ReadJwtToken(accessToken);

            // Missing claims come back as null here and are filtered out below. For example, a
            // token with an id, a name and two roles yields four claims.
            var allClaims = new List<Claim>
            {
                jsonToken.Claims.FirstOrDefault(c => c.Type == ClaimTypes.NameIdentifier),
                jsonToken.Claims.FirstOrDefault(c => c.Type == ClaimTypes.Name)
            }.Concat(jsonToken.Claims.Where(c => c.Type == ClaimTypes.Role));

            return allClaims.Where(c => c != null).ToList();
        }

        private ClaimsPrincipal CreatePrincipalWithClaims(List<Claim> claims)
        {
            // Fewer than two claims gives an unauthenticated principal; for example, a token
            // holding only a name claim yields one claim and stays anonymous.
            if(claims.Count < 2)
                return new ClaimsPrincipal();

            // A non-empty authentication type such as "jwtAuth" is what makes IsAuthenticated
            // true.
            var identity = new ClaimsIdentity(claims, "jwtAuth");
            return new ClaimsPrincipal(identity);
        }

    }
}
