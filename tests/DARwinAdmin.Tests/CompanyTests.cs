/*
 * Tests of the company list and the company edit page, each signed in by the constructor. They
 * script FakeApi answers, drive the page through element ids, and check the form-encoded body that
 * reaches the API and where the page navigated.
 */
using System.Net;
using Bunit;
using DARwinAdmin.Pages.Company;

namespace DARwinAdmin.Tests;

public class CompanyTests : AppTestContext
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts with a fresh FakeApi, empty
    /// Storage and then this session.
    /// </summary>
    public CompanyTests()
    {
        SignIn();
    }

    [Fact]
    public void CompaniesAreListedAndSearchedByName()
    {
        Api.Answer("GET /api/Company/GetAllCompanies", new[] { NewCompany(1, "Acme"), NewCompany(2, "Globex") });
        var cut = Render<Companies>();
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("li").Count));

        // Search ignores case: "GLO" keeps only Globex, whose link points to the edit page of id
        // 2.
        cut.Find("#searchInput").Input("GLO");

        Assert.Equal("Globex", cut.Find("li h4").TextContent);
        Assert.Equal("/company/edit/2", cut.Find("li a").GetAttribute("href"));
    }

    [Fact]
    public void AddingSendsTheFormAndReturnsToCompanies()
    {
        Api.Answer("POST /api/Company/AddCompany", null);
        var cut = Render<CompanyEdit>();

        cut.Find("#name").Change("Acme");
        cut.Find("#city").Change("Berlin");
        cut.Find("#active").Change(true);
        cut.Find("#saveButton").Click();

        cut.WaitForAssertion(() => Assert.Equal("http://localhost/companies", Navigation.Uri));
        // Untouched fields are still sent as empty values, in the order AddCompany takes them, and
        // the two bools go as True and False.
        Assert.Equal("name=Acme&containerName=&city=Berlin&country=&postalCode=&street=&streetNumber=&active=True&downloadAllowed=False",
            Api.BodyOf("/api/Company/AddCompany"));
    }

    [Fact]
    public void EditingLoadsTheCompanyAndSendsItsId()
    {
        Api.Answer("GET /api/Company/GetCompany/7", NewCompany(7, "Acme"));
        Api.Answer("POST /api/Company/EditCompany", null);
        var cut = Render<CompanyEdit>(p => p.Add(c => c.Id, 7));
        cut.WaitForAssertion(() => Assert.Equal("acme", cut.Find("#containerName").GetAttribute("value")));

        cut.Find("#name").Change("Acme Corp");
        cut.Find("#saveButton").Click();

        cut.WaitForAssertion(() => Assert.Equal("http://localhost/companies", Navigation.Uri));
        // The edit body starts with id=7, followed by the loaded values with the change applied;
        // "+" is the form encoding of the space in "Acme Corp".
        Assert.StartsWith("id=7&name=Acme+Corp&containerName=acme&", Api.BodyOf("/api/Company/EditCompany"));
    }

    [Fact]
    public void RefusedSaveSaysSoAndStays()
    {
        // A 400 with no body must count as a failed save.
        Api.Answer("POST /api/Company/AddCompany", null, HttpStatusCode.BadRequest);
        var cut = Render<CompanyEdit>();

        cut.Find("#saveButton").Click();

        cut.WaitForAssertion(() => Assert.Equal("The company could not be saved.", cut.Find("#message").TextContent));
        Assert.Equal("http://localhost/", Navigation.Uri);
    }

    [Fact]
    public void ErrorAnswersListNoCompaniesAndLeaveTheEditPage()
    {
        // A 500 with a JSON body must give an empty list rather than an error; the add link in the
        // markup shows the page still rendered.
        Api.Answer("GET /api/Company/GetAllCompanies", new { title = "Server error" }, HttpStatusCode.InternalServerError);
        var list = Render<Companies>();
        list.WaitForAssertion(() => Assert.Contains("/company/add", list.Markup));
        Assert.Empty(list.FindAll("li"));

        // Nothing is scripted for id 9, so FakeApi answers 404 and the edit page must fall back to
        // the company list.
        var edit = Render<CompanyEdit>(p => p.Add(c => c.Id, 9));

        edit.WaitForAssertion(() => Assert.Equal("http://localhost/companies", Navigation.Uri));
    }
}
