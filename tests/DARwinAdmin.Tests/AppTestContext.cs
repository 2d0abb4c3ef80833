/*
 * Test classes derive from AppTestContext, script answers on Api, and then render pages. After the
 * app's own registrations, the ApiClient's primary handler is replaced with Api, so
 * AuthRefreshTokenHandler still runs in front of it. The local storage service's JS interop calls
 * read and write Storage. SignIn and StoredSession go through that same service under the
 * "user-session" key.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Json;
using System.Security.Claims;
using Blazored.LocalStorage;
using Bunit;
using DARwinAdmin.DTO;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace DARwinAdmin.Tests;

// The app's services as Program registers them, the DARwin API answered by FakeApi,
// and the browser's local storage kept in Storage through bUnit's JS interop.
public abstract class AppTestContext : BunitContext
{
    protected readonly FakeApi Api = new FakeApi();
    protected readonly Dictionary<string, string> Storage = new Dictionary<string, string>();

    protected AppTestContext()
    {
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["ApiUrl"] = "http://api.test/" })
            .Build();
        Services.AddSingleton<IConfiguration>(configuration);
        Program.ConfigureServices(Services, configuration);
        // Registered after ConfigureServices, this configuration of "ApiClient" adds to the app's
        // own: the base address and AuthRefreshTokenHandler stay, and only the innermost handler
        // becomes Api.
        Services.AddHttpClient("ApiClient").ConfigurePrimaryHttpMessageHandler(() => Api);

        // getItem must return a value, so it gets a full handler that answers from Storage;
        // setItem and removeItem only change the dictionary and return nothing.
        JSInterop.AddInvocationHandler(new LocalStorageGetItem(Storage));
        JSInterop.SetupVoid("localStorage.setItem", i => { Storage[(string)i.Arguments[0]!] = (string)i.Arguments[1]!; return true; }).SetVoidResult();
        JSInterop.SetupVoid("localStorage.removeItem", i => { Storage.Remove((string)i.Arguments[0]!); return true; }).SetVoidResult();
    }

    protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    /// <summary>
    /// The token has no signature and no expiry claim. Tests compare it as a raw string with the
    /// stored session and the Authorization header.
    /// </summary>
    protected static string AccessToken(string userName) =>
        new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: new[]
        {
            new Claim(ClaimTypes.NameIdentifier, "1"),
            new Claim(ClaimTypes.Name, userName)
        }));

    /// <summary>
    /// Stores a session before a page renders. Its refresh token "refresh-1" is the one the refresh
    /// test expects to see sent to the API.
    /// </summary>
    protected void SignIn(string? accessToken = null) =>
        Services.GetRequiredService<ILocalStorageService>()
            .SetItemAsync("user-session", new UserSession { AccessToken = accessToken ?? AccessToken("admin"), RefreshToken = "refresh-1" })
            .AsTask().Wait();

    /// <summary>
    /// Reads the session back through the same service and key; it gives null once the session has
    /// been removed.
    /// </summary>
    protected UserSession? StoredSession() =>
        Services.GetRequiredService<ILocalStorageService>().GetItemAsync<UserSession>("user-session").AsTask().Result;

    /// <summary>
    /// ContainerName is the lower-cased name, so "Acme" gives "acme", which CompanyTests reads back
    /// from the edit form.
    /// </summary>
    protected static CompanyDTO NewCompany(int id, string name) =>
        new CompanyDTO { Id = id, Name = name, ContainerName = name.ToLower() };

    /// <summary>
    /// LastName is always "L", which is why listed users appear as, for example, "Zoe L (zoe)".
    /// </summary>
    protected static UserDTO NewUser(int id, string firstName, string username, int companyId, bool active) =>
        new UserDTO { Id = id, FirstName = firstName, LastName = "L", Username = username, CompanyId = companyId, Active = active };

    private class LocalStorageGetItem : JSRuntimeInvocationHandlerBase<string>
    {
        private readonly Dictionary<string, string> storage;

        public LocalStorageGetItem(Dictionary<string, string> _storage) : base(i => i.Identifier == "localStorage.getItem", false)
        {
            storage = _storage;
        }

        /// <summary>
        /// Arguments[0] is the key; a key that isn't stored gives null despite the string type.
        /// </summary>
        protected override Task<string> HandleAsync(JSRuntimeInvocation invocation) =>
            Task.FromResult(storage.GetValueOrDefault((string)invocation.Arguments[0]!)!);
    }
}

// Stands in for the DARwin API: answers each "METHOD path" with the given status and JSON,
// records every request with its body, and answers 404 to anything else.
public class FakeApi : HttpMessageHandler
{
    private readonly Dictionary<string, Func<HttpRequestMessage, HttpResponseMessage>> answers = new();

    public List<(HttpRequestMessage Request, string Body)> Requests { get; } = new();

    /// <summary>
    /// A null json gives a response with no content, which the tests use for logout and save
    /// answers.
    /// </summary>
    public static HttpResponseMessage Json(object? json, HttpStatusCode status = HttpStatusCode.OK) =>
        new HttpResponseMessage(status) { Content = json is null ? null : JsonContent.Create(json) };

    public void Answer(string methodAndPath, object? json, HttpStatusCode status = HttpStatusCode.OK) =>
        answers[methodAndPath] = _ => Json(json, status);

    public void AnswerWith(string methodAndPath, Func<HttpRequestMessage, HttpResponseMessage> answer) => answers[methodAndPath] = answer;

    /// <summary>
    /// Only the last request to the path counts. The match is on the path alone, without host or
    /// query, and it throws if no such request was sent.
    /// </summary>
    public string BodyOf(string path) => Requests.Last(r => r.Request.RequestUri!.AbsolutePath == path).Body;

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Every request is recorded before it is matched, including ones that end in 404, so tests
        // can inspect calls that had no scripted answer.
        Requests.Add((request, request.Content is null ? "" : await request.Content.ReadAsStringAsync(cancellationToken)));
        // The key joins method and path with one space, for example "GET /api/User/GetUser/5",
        // which is the form Answer and AnswerWith take.
        return answers.TryGetValue($"{request.Method} {request.RequestUri!.AbsolutePath}", out var answer)
            ? answer(request)
            : new HttpResponseMessage(HttpStatusCode.NotFound);
    }
}
