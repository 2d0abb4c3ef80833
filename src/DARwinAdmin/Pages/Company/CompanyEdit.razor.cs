/*
 * One page both adds and edits a company. With no Id it starts from an empty CompanyDTO and saving
 * calls AddCompany; with an Id it loads that company first and saving calls EditCompany with the
 * same Id. Either way, a successful save returns to the company list, and a refused one keeps the
 * form and sets a message.
 */
using Microsoft.AspNetCore.Components;
using DARwinAdmin.DTO;
using DARwinAdmin.Services.Interface;

namespace DARwinAdmin.Pages.Company;

public partial class CompanyEdit : Components.AuthorizedPage
{
    [Inject] private ICompanyService CompanyService { get; set; } = default!;
    [Inject] private NavigationManager NavManager { get; set; } = default!;

    [Parameter] public int? Id { get; set; }

    private CompanyDTO CompanyModel = new CompanyDTO();
    private string? message;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        if (Id.HasValue)
        {
            // A company that can't be loaded isn't shown as an empty form, which a save would write over it.
            var company = await CompanyService.GetCompany(Id.Value);
            if (company is null)
                NavManager.NavigateTo("/companies");
            else
                CompanyModel = company;
        }
    }

    private async Task SaveClicked()
    {
        var c = CompanyModel;
        // The DTO's fields are passed one by one, and the company's Id comes from the route
        // parameter, not from CompanyModel.Id.
        var saved = Id.HasValue
            ? await CompanyService.EditCompany(Id.Value, c.Name, c.ContainerName, c.City, c.Country, c.PostalCode, c.Street, c.StreetNumber, c.Active, c.DownloadAllowed)
            : await CompanyService.AddCompany(c.Name, c.ContainerName, c.City, c.Country, c.PostalCode, c.Street, c.StreetNumber, c.Active, c.DownloadAllowed);

        if (saved)
            NavManager.NavigateTo("/companies");
        else
            message = "The company could not be saved.";
    }
}
