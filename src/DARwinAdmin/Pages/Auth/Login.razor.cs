/*
 * Signs the user in through the account service. A refused answer shows its message and stays on
 * the page; a successful one passes both tokens to the authentication state provider as a new
 * UserSession and opens the users list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using DARwinAdmin.DTO;
using DARwinAdmin.Services.Interface;
using DARwinAdmin.Util;

namespace DARwinAdmin.Pages.Auth;

public partial class Login
{
    [Inject] private IAccountService AccountService { get; set; } = default!;
    [Inject] private AuthenticationStateProvider AuthStateProvider { get; set; } = default!;
    [Inject] private NavigationManager NavManager { get; set; } = default!;

    private LoginDTO LoginModel = new LoginDTO();
    private string? message;

    private async Task LoginClicked()
    {
        var response = await AccountService.LoginAsync(LoginModel);
        if (!response.SuccessFlag)
        {
            message = response.Message;
            return;
        }

        // The cast holds because Program registers CustomAuthenticationStateProvider for
        // AuthenticationStateProvider; any other registration would make it throw.
        await ((CustomAuthenticationStateProvider)AuthStateProvider).UpdateAuthenticationState(new UserSession
        {
            AccessToken = response.AccessToken!,
            RefreshToken = response.RefreshToken!
        });
        NavManager.NavigateTo("/users");
    }
}
