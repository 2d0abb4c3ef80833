/*
 * Tests of sign-in, sign-out, password change and token refresh, run against FakeApi with local
 * storage as the only persisted state. Most of them check where NavigationManager ended up, what
 * body or header reached the API, and which session is stored.
 */
using System.Net;
using Bunit;
using DARwinAdmin.DTO;
using DARwinAdmin.Layout;
using DARwinAdmin.Pages.Auth;
using DARwinAdmin.Pages.Company;
using DARwinAdmin.Pages.User;
using DARwinAdmin.Responses;
using DARwinAdmin.Util;

namespace DARwinAdmin.Tests;

public class AuthTests : AppTestContext
{
    [Fact]
    public void PageWithoutSessionGoesToLogin()
    {
        // No SignIn is called here, so local storage holds no session. The list answers are
        // scripted so that any call the page makes still gets an answer.
        Api.Answer("GET /api/Company/GetAllCompanies", new List<CompanyDTO>());
        Api.Answer("GET /api/User/GetAllUsers", new List<UserDTO>());

        Render<Users>();

        Assert.Equal("http://localhost/auth/login", Navigation.Uri);
    }

    [Fact]
    public void SignInStoresTheSessionAndOpensUsers()
    {
        var token = AccessToken("admin");
        Api.Answer("POST /api/auth/login", new LoginResponse(true, null, token, "refresh-1"));
        var cut = Render<Login>();

        cut.Find("#username").Change("admin");
        cut.Find("#password").Change("secret");
        cut.Find("#loginButton").Click();

        // Sign-in awaits API calls, so the navigation is waited for rather than checked right
        // after the click.
        cut.WaitForAssertion(() => Assert.Equal("http://localhost/users", Navigation.Uri));
        // The expected body fixes the JSON as camel-case, with username before password.
        Assert.Equal("{\"username\":\"admin\",\"password\":\"secret\"}", Api.BodyOf("/api/auth/login"));
        Assert.Equal(token, StoredSession()!.AccessToken);
        Assert.Equal("refresh-1", StoredSession()!.RefreshToken);
    }

    [Fact]
    public void RefusedSignInShowsTheMessageAndStays()
    {
        Api.Answer("POST /api/auth/login", new LoginResponse(false, "Wrong user name or password"));
        var cut = Render<Login>();

        cut.Find("#loginButton").Click();

        cut.WaitForAssertion(() => Assert.Equal("Wrong user name or password", cut.Find("#message").TextContent));
        Assert.Equal("http://localhost/", Navigation.Uri);
        // Storage must be empty, because a refused login writes no session.
        Assert.Empty(Storage);
    }

    [Fact]
    public void SignOutRemovesTheSessionAndGoesToLogin()
    {
        SignIn();
        Api.Answer("GET /api/auth/logout", null);
        var cut = Render<MainLayout>();

        cut.Find("#logoutButton").Click();

        cut.WaitForAssertion(() => Assert.Equal("http://localhost/auth/login", Navigation.Uri));
        // A null session means logout removed the "user-session" entry from Storage.
        Assert.Null(StoredSession());
        Assert.Single(Api.Requests, r => r.Request.RequestUri!.AbsolutePath == "/api/auth/logout");
    }

    [Fact]
    public void MainLayoutShowsTheVersion()
    {
        var cut = Render<MainLayout>();

        Assert.Contains("Version " + Versioning.GetVersion(), cut.Markup);
    }

    /// <summary>
    /// Runs once per answer: the success flag alone decides which of the page's two messages
    /// appears.
    /// </summary>
    [Theory]
    [InlineData(true, "The password has been changed.")]
    [InlineData(false, "The password could not be changed.")]
    public void ChangePasswordReportsTheAnswer(bool successFlag, string expected)
    {
        var token = AccessToken("admin");
        SignIn(token);
        Api.Answer("POST /api/auth/change-password", new MessageResponse(successFlag));
        var cut = Render<ChangePassword>();

        cut.Find("#newPassword").Change("new-secret");
        cut.Find("#changeButton").Click();

        cut.WaitForAssertion(() => Assert.Equal(expected, cut.Find("#message").TextContent));
        Assert.Equal("{\"value\":\"new-secret\"}", Api.BodyOf("/api/auth/change-password"));
        // The last request is the password change, and it must carry the stored access token as
        // the Authorization header's parameter.
        Assert.Equal(token, Api.Requests.Last().Request.Headers.Authorization!.Parameter);
    }

    [Fact]
    public void UnauthorizedRequestIsRefreshedStoredAndSentAgain()
    {
        var newToken = AccessToken("admin-refreshed");
        SignIn();
        Api.Answer("POST /api/auth/refresh-token", new LoginResponse(true, null, newToken, "refresh-2"));
        // The list call is refused with 401 until it carries newToken. Acme can only appear if the
        // 401 led to a refresh with SignIn's "refresh-1" and a resend with the new token; the
        // stored session must then hold both new tokens.
        Api.AnswerWith("GET /api/Company/GetAllCompanies", request => request.Headers.Authorization!.Parameter == newToken
            ? FakeApi.Json(new[] { NewCompany(1, "Acme") })
            : new HttpResponseMessage(HttpStatusCode.Unauthorized));

        var cut = Render<Companies>();

        cut.WaitForAssertion(() => Assert.Equal("Acme", cut.Find("li h4").TextContent));
        Assert.Equal("{\"token\":\"refresh-1\"}", Api.BodyOf("/api/auth/refresh-token"));
        Assert.Equal(newToken, StoredSession()!.AccessToken);
        Assert.Equal("refresh-2", StoredSession()!.RefreshToken);
    }
}
