/*
 * Minimal layout and routing helpers: NoLayout shows a routed page with no surrounding chrome, and
 * RedirectToLogin renders nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace DARwinAdmin.Layout
{
    public class NoLayout : LayoutComponentBase
    {
        [Inject] AuthenticationStateProvider AuthStateProvider { get; set; }
        [Inject] NavigationManager NavManager { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // This single frame at sequence 0 is the layout's only output, so the page body
            // appears unwrapped.
            builder.AddContent(0, Body);
        }
    }
    public class RedirectToLogin : ComponentBase
    {
        [Inject] AuthenticationStateProvider AuthStateProvider { get; set; }
        [Inject] NavigationManager NavManager { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
        }
    }
}
