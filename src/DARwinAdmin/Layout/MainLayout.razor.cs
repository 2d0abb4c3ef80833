/*
 * Logout handler for the layout: it awaits the account service's logout, and only then navigates
 * to the login page.
 */
using Microsoft.AspNetCore.Components;
using DARwinAdmin.Services.Interface;

namespace DARwinAdmin.Layout;

public partial class MainLayout
{
    [Inject] private IAccountService AccountService { get; set; } = default!;
    [Inject] private NavigationManager NavManager { get; set; } = default!;

    private async Task LogoutClicked()
    {
        await AccountService.LogoutAsync();
        NavManager.NavigateTo("/auth/login");
    }
}
