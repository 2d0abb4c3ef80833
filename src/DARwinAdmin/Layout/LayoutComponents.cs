using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;

namespace DARwinAdmin.Layout
{
    public class NoLayout : LayoutComponentBase
    {
        [Inject] AuthenticationStateProvider AuthStateProvider { get; set; }
        [Inject] NavigationManager NavManager { get; set; }
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.AddContent(0, Body);
        }
    }
    public class RedirectToLogin : ComponentBase
    {
        [Inject] AuthenticationStateProvider AuthStateProvider { get; set; }
        [Inject] NavigationManager NavManager { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        }
    }
}
