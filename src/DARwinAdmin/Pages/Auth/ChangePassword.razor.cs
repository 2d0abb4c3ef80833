/*
 * Sends the typed new password to the account service, wrapped in a SingleValue, and turns the
 * yes-or-no answer into one of the page's two messages.
 */
using Microsoft.AspNetCore.Components;
using DARwinAdmin.DTO;
using DARwinAdmin.Services.Interface;

namespace DARwinAdmin.Pages.Auth;

public partial class ChangePassword : Components.AuthorizedPage
{
    [Inject] private IAccountService AccountService { get; set; } = default!;

    private string newPassword = string.Empty;
    private string? message;

    private async Task ChangeClicked()
    {
        var changed = await AccountService.ChangePassword(new SingleValue<string> { Value = newPassword });
        message = changed ? "The password has been changed." : "The password could not be changed.";
    }
}
