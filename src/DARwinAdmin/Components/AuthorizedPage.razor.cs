/*
 * Component with no markup of its own that, once initialized, sends unauthenticated users to the
 * login route, reading the user from authentication state cascaded down by an enclosing component.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace DARwinAdmin.Components
{
    public class AuthorizedPage : ComponentBase
    {
        [CascadingParameter] public Task<AuthenticationState> AuthState { get; set; }

        [Inject] AuthenticationStateProvider AuthStateProvider { get; set; }
        [Inject] NavigationManager NavManager { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
        }

        protected override async Task OnInitializedAsync()
        {
            var authState = await AuthState;
            // Setting forceLoad to false keeps this a client-side route change instead of a full
            // browser reload.
            if (!authState.User.Identity.IsAuthenticated)
                NavManager.NavigateTo("/auth/login", forceLoad: false);
        }
    }
}
