using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ERP.Domain.OAuth2.Office365
{
    /// <summary>Stand-in for the Office 365 sign-in service, which is not rebuilt here: it answers as an unavailable service would.</summary>
    public class Helper : IDisposable
    {
        public Helper(string tenantId, string clientId, string secret) {
        }

        /// <summary>The token request fails as it does when the sign-in service can't be reached.</summary>
        public Task<TokenResponse> AuthenticateAsync() => Task.FromException<TokenResponse>(new HttpRequestException("The Office 365 sign-in service is not available."));

        public void Dispose() {
        }
    }

    public class TokenResponse
    {
        public string access_token { get; set; }
    }
}
