/*
 * Shows the company list at /companies, with a search box that filters it by name and a link to
 * add a company. The markup is built by hand in BuildRenderTree, and it always renders
 * FilteredCompanies. OnInitializedAsync loads every company into AllCompanies once, through the
 * company service. After that, SearchModels runs on each keystroke and replaces FilteredCompanies
 * with a subset of AllCompanies.
 */
using DARwinAdmin.DTO;
using DARwinAdmin.Services.Interface;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Net.Http;
using System.Net.Http.Json;
using Blazored.LocalStorage;
using DARwinAdmin.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Components.Authorization;
using DARwinAdmin.Services;

namespace DARwinAdmin.Pages.Company
{
    [Route("/companies")]
    public class Companies : AuthorizedPage
    {

        [Inject]
        private ICompanyService CompanyService { get; set; }

        [Inject]
        private IConfiguration config { get; set; }

        [Inject]
        private AuthenticationStateProvider AuthStateProvider { get; set; }
        [Inject]
        private NavigationManager NavManager { get; set; }

        private List<CompanyDTO> AllCompanies = new List<CompanyDTO>();
        private List<CompanyDTO> FilteredCompanies = new List<CompanyDTO>();

        private string searchValue = string.Empty; 

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Companies</h3>\r\n\r\n\r\n");

            // Search box
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "d-flex justify-content-center");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md-4");
            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "type", "text");
            builder.AddAttribute(7, "class", "form-control");
            builder.AddAttribute(8, "id", "searchInput");
            builder.AddAttribute(9, "placeholder", "Search...");
            // The callback is created with this component as its receiver, so Blazor re-renders
            // the page after SearchModels changes FilteredCompanies.
            builder.AddAttribute(10, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, SearchModels));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(11, "\r\n<br>\r\n\r\n\r\n");

            // Company list
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "d-flex justify-content-center");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-md-10");
            // Both min and max height are 75vh, so the list keeps a fixed height and scrolls
            // inside itself however many companies match.
            builder.AddAttribute(16, "style", "max-height: 75vh; min-height: 75vh; overflow-y: auto;");
            builder.OpenElement(17, "ul");
            builder.AddAttribute(18, "class", "list-group");

            // The counter starts at zero and sets the row shading: row 0 gets bg-light, row 1 gets
            // bg-secondary, row 2 gets bg-light again, and so on.
            int index = 0;
            foreach (var company in FilteredCompanies)
            {
                string rowClass = index % 2 == 0 ? "bg-light" : "bg-secondary";

                // Every iteration reuses the same sequence numbers 19 to 34, which the renderer
                // expects for content emitted inside a loop.
                builder.OpenElement(19, "li");
                builder.AddAttribute(20, "class", "list-group-item " + rowClass);

                builder.OpenElement(21, "div");
                builder.OpenElement(22, "h4");
                builder.AddContent(23, company.Name);
                builder.CloseElement();
                builder.AddMarkupContent(24, "\r\n                        ");
                builder.OpenElement(25, "p");
                builder.AddContent(26, company.ContainerName);
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(27, "\r\n                    ");

                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "d-flex justify-content-end");
                builder.OpenElement(30, "a");
                // Each row links to its own edit page, built from the company Id, so Id 7 gives
                // /company/edit/7.
                builder.AddAttribute(31, "href", "/company/edit/" + company.Id.ToString());
                builder.AddAttribute(32, "class", "badge bg-primary rounded-pill position-absolute");
                // The badge is positioned absolutely at the row's top-right corner rather than in
                // the normal flow.
                builder.AddAttribute(33, "style", "top: 10px; right: 10px;");
                builder.AddMarkupContent(34, "<i class=\"bi bi-pencil\"></i>");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                index++;
            }

            // These three calls close the ul, the inner div and the outer div, in that order, to
            // match the elements opened above the loop.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(35, "\r\n<br>\r\n\r\n\r\n ");
            builder.AddMarkupContent(36, "<div class=\"col-md-11 d-flex justify-content-end\"><a href=\"/company/add\" class=\"btn btn-primary\">Add</a></div>");
        }

        protected override async Task OnInitializedAsync()
        {
            // The base page's initialization finishes before the company service is called.
            await base.OnInitializedAsync();
            AllCompanies = await CompanyService.GetAllCompanies();
            // The filtered list starts as the same list object as AllCompanies, so the whole list
            // shows until the user types.
            FilteredCompanies = AllCompanies;

        }

        private void SearchModels(ChangeEventArgs args)
        { 
            // A null input value gives null here. Whitespace-only input trims to an empty string,
            // so both cases fall through to showing every company.
            string filterValue = args.Value?.ToString()?.Trim();
            searchValue = filterValue;
            if (!string.IsNullOrEmpty(filterValue))
            {
                // The match is a case-insensitive substring test on Name only, so "acm" matches
                // "ACME Ltd".
                FilteredCompanies = AllCompanies
                    .Where(m => m.Name.Contains(filterValue, StringComparison.OrdinalIgnoreCase))
                    .ToList();
            }
            else
            {
                FilteredCompanies = AllCompanies.ToList(); // Restore to original models list if the filter value is empty or null
            }
        }
    }
}
