/*
 * Adds or edits a user the way CompanyEdit handles a company, after loading all companies so the
 * form can offer them. Without UserId it starts from an empty UserDTO and saves through AddUser;
 * with one it loads that user and saves through EditUser.
 */
using Microsoft.AspNetCore.Components;
using DARwinAdmin.DTO;
using DARwinAdmin.Services.Interface;

namespace DARwinAdmin.Pages.User;

public partial class UserEdit : Components.AuthorizedPage
{
    [Inject] private ICompanyService CompanyService { get; set; } = default!;
    [Inject] private IUserService UserService { get; set; } = default!;
    [Inject] private NavigationManager NavManager { get; set; } = default!;

    [Parameter] public int? UserId { get; set; }
    // The user's company, as the users list links it; the user loaded by GetUser carries it too.
    [Parameter] public int? CompanyId { get; set; }

    private List<CompanyDTO> AllCompanies = new List<CompanyDTO>();
    private UserDTO UserModel = new UserDTO();
    private string? message;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        AllCompanies = await CompanyService.GetAllCompanies();
        if (UserId.HasValue)
        {
            // A user that can't be loaded sends the page back to the list, not to an empty form
            // that a save would write over.
            var user = await UserService.GetUser(UserId.Value);
            if (user is null)
                NavManager.NavigateTo("/users");
            else
                UserModel = user;
        }
    }

    private async Task SaveClicked()
    {
        var u = UserModel;
        // The company sent is UserModel.CompanyId as chosen in the form; the CompanyId parameter
        // isn't read here.
        var saved = UserId.HasValue
            ? await UserService.EditUser(UserId.Value, u.FirstName, u.LastName, u.Email, u.CompanyId, u.Username, u.Password, u.IsTrial, u.Active, u.TrialExpirationDate, u.MaxAllowedUploads)
            : await UserService.AddUser(u.FirstName, u.LastName, u.Email, u.CompanyId, u.Username, u.Password, u.IsTrial, u.Active, u.TrialExpirationDate, u.MaxAllowedUploads);

        if (saved)
            NavManager.NavigateTo("/users");
        else
            message = "The user could not be saved.";
    }
}
