/*
 * Reads and writes company records through the API's Company routes. Every call gets a client from
 * HttpClientFactory.GetAuthorizedClient, so the stored access token goes out as a Bearer header,
 * and AuthRefreshTokenHandler may retry the call after a refresh. Reads deserialize JSON with
 * case-insensitive property matching. Writes send form-encoded fields instead of JSON and report
 * only whether the status succeeded. Failures never throw from the status check: a list read gives
 * an empty list, a single read gives null, and a write gives false.
 */
using DARwinAdmin.DTO;
using DARwinAdmin.Services.Interface;
using DARwinAdmin.Util;
using System.Text.Json;

namespace DARwinAdmin.Services.Implementation
{
    public class CompanyService : ICompanyService
    {
        private const string CompanyUrl = "api/Company";
        private HttpClientFactory httpClientFactory;
        /// <summary>
        /// Case-insensitive matching lets camelCase JSON keys such as "postalCode" fill PascalCase
        /// properties. The options instance is built once and shared by both reads.
        /// </summary>
        private JsonSerializerOptions _serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        public CompanyService(HttpClientFactory _httpClientFactory)
        {
            httpClientFactory = _httpClientFactory;
        }
        public async Task<List<CompanyDTO>> GetAllCompanies()
        {
            var httpClient = await httpClientFactory.GetAuthorizedClient();
            var response = await httpClient.GetAsync($"{CompanyUrl}/GetAllCompanies");
            // Any non-success status gives an empty list, so a caller sees a failed call the same
            // way as having no companies.
            if (!response.IsSuccessStatusCode)
                return new List<CompanyDTO>();
            var content = await response.Content.ReadAsStringAsync();

            // The body is first read as a string and then deserialized with the shared options.
            return JsonSerializer.Deserialize<List<CompanyDTO>>(content, _serializerOptions)!;

        }

        public async Task<CompanyDTO> GetCompany(int companyId)
        {
            var httpClient = await httpClientFactory.GetAuthorizedClient();
            var response = await httpClient.GetAsync($"{CompanyUrl}/GetCompany/{companyId}");
            // Any non-success status, such as a missing id, returns null, so callers must check
            // for null before use.
            if (!response.IsSuccessStatusCode)
                return null;
            var content = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<CompanyDTO>(content, _serializerOptions);
        }

        public async Task<bool> AddCompany(string name, string containerName, string city, string country, string postalCode, string street, string streetNumber, bool active, bool downloadAllowed)
        {
            // The fields are sent form-encoded. The bools are written with ToString, so true is
            // sent as "True" and false as "False".
            var formData = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("name", name),
                new KeyValuePair<string, string>("containerName", containerName),
                new KeyValuePair<string, string>("city", city),
                new KeyValuePair<string, string>("country", country),
                new KeyValuePair<string, string>("postalCode", postalCode),
                new KeyValuePair<string, string>("street", street),
                new KeyValuePair<string, string>("streetNumber", streetNumber),
                new KeyValuePair<string, string>("active", active.ToString()),
                new KeyValuePair<string, string>("downloadAllowed", downloadAllowed.ToString())
            });

            var httpClient = await httpClientFactory.GetAuthorizedClient();
            var result = await httpClient.PostAsync($"{CompanyUrl}/AddCompany", formData);

            // Only the status code is reported; the response body is never read.
            return result.IsSuccessStatusCode;
        }

        public async Task<bool> EditCompany(int companyId, string name, string containerName, string city, string country, string postalCode, string street, string streetNumber, bool active, bool downloadAllowed)
        {
            // Sends the same fields as AddCompany, with the company id first under the key "id".
            var formData = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("id", companyId.ToString()),
                new KeyValuePair<string, string>("name", name),
                new KeyValuePair<string, string>("containerName", containerName),
                new KeyValuePair<string, string>("city", city),
                new KeyValuePair<string, string>("country", country),
                new KeyValuePair<string, string>("postalCode", postalCode),
                new KeyValuePair<string, string>("street", street),
                new KeyValuePair<string, string>("streetNumber", streetNumber),
                new KeyValuePair<string, string>("active", active.ToString()),
                new KeyValuePair<string, string>("downloadAllowed", downloadAllowed.ToString())
            });

            var httpClient = await httpClientFactory.GetAuthorizedClient();
            var result = await httpClient.PostAsync($"{CompanyUrl}/EditCompany", formData);

            return result.IsSuccessStatusCode;
        }
    }
}
