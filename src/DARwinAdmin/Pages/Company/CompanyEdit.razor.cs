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
            CompanyModel = await CompanyService.GetCompany(Id.Value);
    }

    private async Task SaveClicked()
    {
        var c = CompanyModel;
        var saved = Id.HasValue
            ? await CompanyService.EditCompany(Id.Value, c.Name, c.ContainerName, c.City, c.Country, c.PostalCode, c.Street, c.StreetNumber, c.Active, c.DownloadAllowed)
            : await CompanyService.AddCompany(c.Name, c.ContainerName, c.City, c.Country, c.PostalCode, c.Street, c.StreetNumber, c.Active, c.DownloadAllowed);

        if (saved)
            NavManager.NavigateTo("/companies");
        else
            message = "The company could not be saved.";
    }
}
