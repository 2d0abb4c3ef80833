// Stand-in for the DARwin API server, which can't be had here: a small ASP.NET Core minimal API
// that keeps companies, users and refresh tokens in memory and answers exactly the calls that
// DARwin Admin's AccountService, CompanyService and UserService make.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;

var builder = WebApplication.CreateBuilder(args);
var signingKey = new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32));
var accessTokenLifetime = TimeSpan.FromSeconds(builder.Configuration.GetValue<int>("AccessTokenLifetimeSeconds"));

builder.Services.AddCors(options => options.AddDefaultPolicy(policy => policy.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
    options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidateIssuer = false,
        ValidateAudience = false,
        IssuerSigningKey = signingKey,
        ClockSkew = TimeSpan.Zero
    });
builder.Services.AddAuthorization();

var app = builder.Build();
app.UseCors();
app.UseAuthentication();
app.UseAuthorization();

var companies = new List<Company>();
var users = new List<User>
{
    new User
    {
        Id = 1,
        FirstName = "Super",
        LastName = "User",
        Username = app.Configuration["SuperUser:Username"]!,
        Password = app.Configuration["SuperUser:Password"]!,
        Active = true
    }
};
var refreshTokens = new Dictionary<string, int>();
var store = new object();

LoginResponse IssueTokens(User user)
{
    var claims = new[] { new Claim(ClaimTypes.NameIdentifier, user.Id.ToString()), new Claim(ClaimTypes.Name, user.Username) };
    var accessToken = new JwtSecurityToken(claims: claims, expires: DateTime.UtcNow.Add(accessTokenLifetime),
        signingCredentials: new SigningCredentials(signingKey, SecurityAlgorithms.HmacSha256));
    var refreshToken = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
    refreshTokens[refreshToken] = user.Id;
    return new LoginResponse(true, null, new JwtSecurityTokenHandler().WriteToken(accessToken), refreshToken);
}

app.MapPost("api/auth/login", (LoginRequest login) =>
{
    lock (store)
    {
        var user = users.FirstOrDefault(u => u.Username == login.Username && u.Password == login.Password);
        if (user is null)
            return new LoginResponse(false, "Wrong user name or password");
        if (!user.Active)
            return new LoginResponse(false, "This user is inactive");
        return IssueTokens(user);
    }
});

app.MapPost("api/auth/refresh-token", (RefreshRequest request) =>
{
    lock (store)
    {
        if (request.Token is null || !refreshTokens.Remove(request.Token, out var userId))
            return Results.Unauthorized();
        return Results.Ok(IssueTokens(users.First(u => u.Id == userId)));
    }
});

app.MapGet("api/auth/logout", () => Results.Ok());

app.MapPost("api/auth/change-password", (PasswordRequest request, ClaimsPrincipal principal) =>
{
    if (string.IsNullOrEmpty(request.Value))
        return new MessageResponse(false, "The password must not be empty");
    lock (store)
        users.First(u => u.Id.ToString() == principal.FindFirstValue(ClaimTypes.NameIdentifier)).Password = request.Value;
    return new MessageResponse(true, "Password changed");
}).RequireAuthorization();

var companyApi = app.MapGroup("api/Company").RequireAuthorization();

companyApi.MapGet("GetAllCompanies", () =>
{
    lock (store)
        return companies.ToList();
});

companyApi.MapGet("GetCompany/{id:int}", (int id) =>
{
    lock (store)
    {
        var company = companies.FirstOrDefault(c => c.Id == id);
        return company is null ? Results.NotFound() : Results.Ok(company);
    }
});

companyApi.MapPost("AddCompany", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    lock (store)
        companies.Add(ReadCompany(new Company { Id = companies.Select(c => c.Id).DefaultIfEmpty().Max() + 1 }, form));
    return Results.Ok();
});

companyApi.MapPost("EditCompany", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    lock (store)
    {
        var company = companies.FirstOrDefault(c => c.Id.ToString() == form["id"]);
        if (company is null)
            return Results.NotFound();
        ReadCompany(company, form);
        return Results.Ok();
    }
});

var userApi = app.MapGroup("api/User").RequireAuthorization();

userApi.MapGet("GetAllUsers", () =>
{
    lock (store)
        return users.ToList();
});

userApi.MapGet("GetUser/{id:int}", (int id) =>
{
    lock (store)
    {
        var user = users.FirstOrDefault(u => u.Id == id);
        return user is null ? Results.NotFound() : Results.Ok(user);
    }
});

userApi.MapPost("AddUser", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    lock (store)
    {
        var user = new User { Id = users.Max(u => u.Id) + 1 };
        if (!ReadUser(user, form))
            return Results.BadRequest();
        users.Add(user);
        return Results.Ok();
    }
});

userApi.MapPost("EditUser", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    lock (store)
    {
        var user = users.FirstOrDefault(u => u.Id.ToString() == form["userId"]);
        if (user is null)
            return Results.NotFound();
        return ReadUser(user, form) ? Results.Ok() : Results.BadRequest();
    }
});

app.Run();

Company ReadCompany(Company company, IFormCollection form)
{
    company.Name = form["name"].ToString();
    company.ContainerName = form["containerName"].ToString();
    company.City = form["city"].ToString();
    company.Country = form["country"].ToString();
    company.PostalCode = form["postalCode"].ToString();
    company.Street = form["street"].ToString();
    company.StreetNumber = form["streetNumber"].ToString();
    company.Active = form["active"] == bool.TrueString;
    company.DownloadAllowed = form["downloadAllowed"] == bool.TrueString;
    return company;
}

// An unknown company or a new user without a password is refused; an empty password keeps the old one.
bool ReadUser(User user, IFormCollection form)
{
    if (!companies.Any(c => c.Id.ToString() == form["companyId"]))
        return false;
    user.FirstName = form["firstName"].ToString();
    user.LastName = form["lastName"].ToString();
    user.Email = form["email"].ToString();
    user.CompanyId = int.Parse(form["companyId"].ToString());
    user.Username = form["username"].ToString();
    if (!string.IsNullOrEmpty(form["password"]))
        user.Password = form["password"].ToString();
    user.IsTrial = form["isTrial"] == bool.TrueString;
    user.Active = form["active"] == bool.TrueString;
    user.TrialExpirationDate = DateTime.Parse(form["trialExpirationDate"].ToString());
    user.MaxAllowedUploads = int.Parse(form["maxAllowedUploads"].ToString());
    return user.Password != "";
}

record LoginRequest(string Username, string Password);
record RefreshRequest(string? Token);
record PasswordRequest(string? Value);
record LoginResponse(bool SuccessFlag, string? Message = null, string? AccessToken = null, string? RefreshToken = null);
record MessageResponse(bool SuccessFlag, string? Message = null);

class Company
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string ContainerName { get; set; } = "";
    public string City { get; set; } = "";
    public string Country { get; set; } = "";
    public string PostalCode { get; set; } = "";
    public string Street { get; set; } = "";
    public string StreetNumber { get; set; } = "";
    public bool Active { get; set; }
    public bool DownloadAllowed { get; set; }
}

class User
{
    public int Id { get; set; }
    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";
    public string Email { get; set; } = "";
    public bool Active { get; set; }
    public string Username { get; set; } = "";
    [JsonIgnore] public string Password { get; set; } = "";
    public int CompanyId { get; set; }
    public int NumberOfUploads { get; set; }
    public int? TrialId { get; set; }
    public bool IsTrial { get; set; }
    public DateTime TrialExpirationDate { get; set; }
    public int MaxAllowedUploads { get; set; }
}
