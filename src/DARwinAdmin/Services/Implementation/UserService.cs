/*
 * Reads and writes user records through the API's User routes, in the same pattern as
 * CompanyService. Each call takes an authorized client carrying the stored access token. Reads
 * deserialize JSON case-insensitively into UserDTO. Adds and edits post form-encoded fields,
 * including the password in plain form fields, and return only whether the status succeeded. A
 * failed list read yields an empty list, and a failed single read yields null. The trial
 * expiration is sent as a date alone, with no time of day.
 */
using DARwinAdmin.DTO;
using DARwinAdmin.Services.Interface;
using DARwinAdmin.Util;
using System.Text.Json;

namespace DARwinAdmin.Services.Implementation
{
    public class UserService : IUserService
    {
        private const string UserUrl = "api/User";
        private HttpClientFactory httpClientFactory;
        /// <summary>
        /// Case-insensitive matching maps camelCase JSON keys onto UserDTO's PascalCase properties,
        /// including the nested Company.
        /// </summary>
        private JsonSerializerOptions _serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        public UserService(HttpClientFactory _httpClientFactory)
        {
            httpClientFactory = _httpClientFactory;
        }

        public async Task<List<UserDTO>> GetAllUsers()
        {
            var httpClient = await httpClientFactory.GetAuthorizedClient();
            var response = await httpClient.GetAsync($"{UserUrl}/GetAllUsers");
            // A non-success status gives an empty list rather than an error.
            if (!response.IsSuccessStatusCode)
                return new List<UserDTO>();
            var content = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<List<UserDTO>>(content, _serializerOptions)!;
        }

        public async Task<UserDTO> GetUser(int userId)
        {
            var httpClient = await httpClientFactory.GetAuthorizedClient();
            var response = await httpClient.GetAsync($"{UserUrl}/GetUser/{userId}");
            // A non-success status returns null, so callers must check for null before use.
            if (!response.IsSuccessStatusCode)
                return null;
            var content = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<UserDTO>(content, _serializerOptions);
        }

        public async Task<bool> AddUser(string firstName, string lastName, string email, int companyId, string username, string password, bool isTrial, bool active, DateTime trialExpirationDate, int maxAllowedUploads)
        {
            // The company link goes out as a numeric id, and the bools go out as "True" or
            // "False".
            var formData = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("firstName", firstName),
                new KeyValuePair<string, string>("lastName", lastName),
                new KeyValuePair<string, string>("email", email),
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password),
                new KeyValuePair<string, string>("isTrial", isTrial.ToString()),
                new KeyValuePair<string, string>("active", active.ToString()),
                new KeyValuePair<string, string>("trialExpirationDate", trialExpirationDate.ToString("yyyy-MM-dd")),
                new KeyValuePair<string, string>("maxAllowedUploads", maxAllowedUploads.ToString())
            });

            var httpClient = await httpClientFactory.GetAuthorizedClient();
            var result = await httpClient.PostAsync($"{UserUrl}/AddUser", formData);

            // Only the status code is reported; the body is not read.
            return result.IsSuccessStatusCode;
        }

        public async Task<bool> EditUser(int userId, string firstName, string lastName, string email, int companyId, string username, string password, bool isTrial, bool active, DateTime trialExpirationDate, int maxAllowedUploads)
        {
            // This carries the add fields with the user's id in front. The key is "userId", unlike
            // the "id" key that EditCompany uses.
            var formData = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("userId", userId.ToString()),
                new KeyValuePair<string, string>("firstName", firstName),
                new KeyValuePair<string, string>("lastName", lastName),
                new KeyValuePair<string, string>("email", email),
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password),
                new KeyValuePair<string, string>("isTrial", isTrial.ToString()),
                new KeyValuePair<string, string>("active", active.ToString()),
                new KeyValuePair<string, string>("trialExpirationDate", trialExpirationDate.ToString("yyyy-MM-dd")),
                new KeyValuePair<string, string>("maxAllowedUploads", maxAllowedUploads.ToString())
            });

            var httpClient = await httpClientFactory.GetAuthorizedClient();
            var result = await httpClient.PostAsync($"{UserUrl}/EditUser", formData);

            return result.IsSuccessStatusCode;
        }
    }
}
