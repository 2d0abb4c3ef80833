using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;

namespace DARwinAdmin.Components
{
    public class AuthorizedPage : ComponentBase
    {
        [CascadingParameter] public Task<AuthenticationState> AuthState { get; set; }

        [Inject] AuthenticationStateProvider AuthStateProvider { get; set; }
        [Inject] NavigationManager NavManager { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        }

        protected override async Task OnInitializedAsync()
        {
            var authState = await AuthState;
            if (!authState.User.Identity.IsAuthenticated)
                NavManager.NavigateTo("/auth/login", forceLoad: false);
        }
    }
}
