/*
 * Loads all companies and users once, drops users whose CompanyId is 0, attaches each user's
 * matching company and sorts them into AllUsers, the master list. FilteredUsers is always rebuilt
 * from AllUsers by two filters: active users only unless showInactive is set, then a
 * case-insensitive substring match of the search text against first name, username or company
 * name. SearchModels and InactiveBoxChanged each store their own input and reapply both filters,
 * so changing one keeps the other in effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using DARwinAdmin.DTO;
using DARwinAdmin.Services.Interface;
using System.Transactions;


namespace DARwinAdmin.Pages.User;

public partial class Users : Components.AuthorizedPage
{
    [Inject] private IConfiguration config { get; set; } = default!;
    [Inject] private ICompanyService CompanyService { get; set; } = default!;
    [Inject] private IUserService UserService { get; set; } = default!; 
    [Inject] private AuthenticationStateProvider AuthStateProvider { get; set; } = default!; 
    [Inject] private NavigationManager NavManager { get; set; } = default!;

    private List<CompanyDTO> AllCompanies = new List<CompanyDTO>();
    private List<UserDTO> AllUsers = new List<UserDTO>();
    private List<UserDTO> FilteredUsers = new List<UserDTO>();
    /// <summary>
    /// Trimmed text from the last search, kept so InactiveBoxChanged can reapply it.
    /// </summary>
    private string searchValue = string.Empty;
    private bool showInactive {get;set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        AllCompanies = await CompanyService.GetAllCompanies();
        AllUsers = await UserService.GetAllUsers();
        
        //Super-users added manually have a default CompanyId of 0.  There is no company with id 0, so those super users are left out before the companies are assigned.
        AllUsers = AllUsers.Where(u => u.CompanyId != 0).ToList();
        // FirstOrDefault leaves Company null when no company has the user's CompanyId.
        AllUsers.ForEach(user => user.Company = AllCompanies.FirstOrDefault(company => company.Id == user.CompanyId));

        // Example: (Acme, Zoe), (Beta, Bob), (Acme, Ann) sort to Ann, Zoe, Bob.
        AllUsers = AllUsers.OrderBy(u => u.Company.Name).ThenBy(u => u.FirstName).ToList();

        foreach( var item in AllUsers){
            Console.WriteLine($">>>>>>>>>>>>>>>>{item.FirstName} is active: {item.Active}");
        }
        Console.WriteLine("Show inactive: " + showInactive);

        // showInactive starts false, so the first list holds only active users.
        if(showInactive){
            FilteredUsers = AllUsers;
        }else{
            FilteredUsers = AllUsers.Where(u => u.Active == true).ToList();

        }
    }

    private void SearchModels(ChangeEventArgs args)
    {
        // Trimming makes "  ann " match a user named Ann.
        string? filterValue = args.Value?.ToString()?.Trim();
        searchValue = filterValue!;

        // Starting again from AllUsers means deleting search text widens the results instead of
        // narrowing an already filtered list.
        if(!showInactive){
            FilteredUsers = AllUsers.Where(u => u.Active == true).ToList();
        }else{
            FilteredUsers = AllUsers.ToList();
        }

        if (!string.IsNullOrEmpty(filterValue))
        {
            FilteredUsers = FilteredUsers.Where(u => 
            u.FirstName.Contains(filterValue, StringComparison.OrdinalIgnoreCase) ||
            u.Username.Contains(filterValue, StringComparison.OrdinalIgnoreCase) ||
            u.Company.Name.Contains(filterValue, StringComparison.OrdinalIgnoreCase) 
            ).ToList();
        }
        else
        {
            FilteredUsers = FilteredUsers.ToList();
        }     

    }

    private void InactiveBoxChanged(ChangeEventArgs e)
    {
        // The cast expects the checkbox change event to carry a bool value.
        showInactive = (bool)e.Value!;
        if(!showInactive){
            FilteredUsers = AllUsers.Where(u => u.Active == true).ToList();
        }else{
            FilteredUsers = AllUsers.ToList();
        }
        // Reapplies the stored search so toggling the checkbox keeps the current text filter.
        if (!string.IsNullOrEmpty(searchValue))
        {
            FilteredUsers = FilteredUsers.Where(u => 
            u.FirstName.Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
            u.Username.Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
            u.Company.Name.Contains(searchValue, StringComparison.OrdinalIgnoreCase) 
            ).ToList();
        }
     }

}
