using System;
using System.Threading.Tasks;

namespace ERP.Domain.OAuth2.Office365
{
    /// <summary>Stand-in for the Office 365 sign-in service, which is not rebuilt here: it answers as an unavailable service would.</summary>
    public class Helper : IDisposable
    {
        public Helper(string tenantId, string clientId, string secret) {
        }

        public Task<TokenResponse> AuthenticateAsync() => throw new InvalidOperationException("The Office 365 sign-in service is not available.");

        public void Dispose() {
        }
    }

    public class TokenResponse
    {
        public string access_token { get; set; }
    }
}
