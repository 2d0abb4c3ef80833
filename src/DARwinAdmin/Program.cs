/*
 * Starts the WebAssembly app with App mounted at #app. ConfigureServices registers local storage,
 * authentication state, the API client and the three services; it is separate from Main, and the
 * tests call it to get the same registrations.
 */
using Blazored.LocalStorage;
using DARwinAdmin.Services.Implementation;
using DARwinAdmin.Services.Interface;
using DARwinAdmin.Util;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

namespace DARwinAdmin
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("#app");
            ConfigureServices(builder.Services, builder.Configuration);
            await builder.Build().RunAsync();
        }

        public static void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            services.AddBlazoredLocalStorage();
            services.AddCascadingAuthenticationState();
            // Login casts the injected provider to CustomAuthenticationStateProvider, and this
            // registration is what makes that cast valid.
            services.AddScoped<AuthenticationStateProvider, CustomAuthenticationStateProvider>();
            services.AddScoped<HttpClientFactory>();
            services.AddTransient<AuthRefreshTokenHandler>();
            // Each request made through the "ApiClient" client goes to the configured ApiUrl and
            // passes through AuthRefreshTokenHandler.
            services.AddHttpClient("ApiClient", client => client.BaseAddress = new Uri(configuration["ApiUrl"]!))
                .AddHttpMessageHandler<AuthRefreshTokenHandler>();
            services.AddScoped<IAccountService, AccountService>();
            services.AddScoped<ICompanyService, CompanyService>();
            services.AddScoped<IUserService, UserService>();
        }
    }
}
