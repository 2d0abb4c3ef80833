/*
 * Tests of the user list and the user edit page, signed in and with companies Zeta (1) and Acme
 * (2) scripted for every test. The list test walks through the active filter and the search; the
 * edit tests check the body sent for add and edit, and the fall-back when loading fails.
 */
using System.Net;
using Bunit;
using DARwinAdmin.Pages.User;

namespace DARwinAdmin.Tests;

public class UserTests : AppTestContext
{
    public UserTests()
    {
        SignIn();
        Api.Answer("GET /api/Company/GetAllCompanies", new[] { NewCompany(1, "Zeta"), NewCompany(2, "Acme") });
    }

    [Fact]
    public void ActiveUsersOfCompaniesAreListedSortedAndSearched()
    {
        // Root's company 0 matches neither scripted company and Bob is inactive. So at first only
        // Zoe and Ann show, ordered by company name: Acme's Zoe before Zeta's Ann.
        Api.Answer("GET /api/User/GetAllUsers", new[]
        {
            NewUser(1, "Root", "root", 0, true),
            NewUser(2, "Zoe", "zoe", 2, true),
            NewUser(3, "Ann", "ann", 1, true),
            NewUser(4, "Bob", "bob", 2, false)
        });
        var cut = Render<Users>();
        string[] Listed() => cut.FindAll("li h4").Select(h => h.TextContent.Trim()).ToArray();

        cut.WaitForAssertion(() => Assert.Equal(new[] { "Zoe L (zoe)", "Ann L (ann)" }, Listed()));
        cut.Find("#activeCheckbox").Change(true);
        // Ticking the box adds inactive Bob, who comes before Zoe within Acme; Root stays out
        // because he has no known company.
        Assert.Equal(new[] { "Bob L (bob)", "Zoe L (zoe)", "Ann L (ann)" }, Listed());
        // The search also matches company names, so "zeta" keeps only Ann.
        cut.Find("#searchInput").Input("zeta");
        Assert.Equal(new[] { "Ann L (ann)" }, Listed());
        cut.Find("#searchInput").Input("BOB");
        Assert.Equal(new[] { "Bob L (bob)" }, Listed());
        // With the box cleared, the search "BOB" still applies and inactive Bob drops out, so
        // nothing is left.
        cut.Find("#activeCheckbox").Change(false);
        Assert.Empty(Listed());
    }

    [Fact]
    public void AddingSendsTheFormWithTheChosenCompany()
    {
        Api.Answer("POST /api/User/AddUser", null);
        var cut = Render<UserEdit>();
        // The select has one option more than the two scripted companies.
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("#company option").Count));

        cut.Find("#firstName").Change("Ann");
        cut.Find("#company").Change("2");
        cut.Find("#username").Change("ann");
        cut.Find("#password").Change("pw");
        cut.Find("#active").Change(true);
        cut.Find("#saveButton").Click();

        cut.WaitForAssertion(() => Assert.Equal("http://localhost/users", Navigation.Uri));
        var body = Api.BodyOf("/api/User/AddUser");
        Assert.StartsWith("firstName=Ann&lastName=&email=&companyId=2&username=ann&password=pw&isTrial=False&active=True&", body);
        // The body ends with maxAllowedUploads=3 even though the test never set it. The middle of
        // the body, which holds trialExpirationDate, isn't checked.
        Assert.EndsWith("&maxAllowedUploads=3", body);
    }

    [Fact]
    public void EditingLoadsTheUserAndSendsItsUserId()
    {
        Api.Answer("GET /api/User/GetUser/5", NewUser(5, "Bob", "bob", 2, true));
        Api.Answer("POST /api/User/EditUser", null);
        var cut = Render<UserEdit>(p => p.Add(c => c.UserId, 5).Add(c => c.CompanyId, 2));
        cut.WaitForAssertion(() => Assert.Equal("bob", cut.Find("#username").GetAttribute("value")));

        cut.Find("#active").Change(false);
        cut.Find("#saveButton").Click();

        cut.WaitForAssertion(() => Assert.Equal("http://localhost/users", Navigation.Uri));
        // password is sent empty because the loaded user carries none; the other fields are Bob's
        // loaded values with active turned off.
        Assert.StartsWith("userId=5&firstName=Bob&lastName=L&email=&companyId=2&username=bob&password=&isTrial=False&active=False&",
            Api.BodyOf("/api/User/EditUser"));
    }

    [Fact]
    public void ErrorAnswersListNoUsersAndLeaveTheEditPage()
    {
        Api.Answer("GET /api/User/GetAllUsers", new { title = "Server error" }, HttpStatusCode.InternalServerError);
        var list = Render<Users>();
        list.WaitForAssertion(() => Assert.Contains("/users/add", list.Markup));
        Assert.Empty(list.FindAll("li"));

        // Nothing is scripted for user 9, so loading gets a 404 and the page must go back to the
        // users list.
        var edit = Render<UserEdit>(p => p.Add(c => c.UserId, 9).Add(c => c.CompanyId, 1));

        edit.WaitForAssertion(() => Assert.Equal("http://localhost/users", Navigation.Uri));
    }
}
