/*
 * Holds one process-wide bearer token and builds a new RestClient on each Get call, using
 * System.Text.Json and adding the Authorization header only while a token is set.
 */
using static CyroNor.TALLARIA.Objects.TALLARIAObjects;
using RestSharp;
using RestSharp.Serializers.Json;
using System.Text.Json;

namespace CyroNor.TALLARIA
{
	public class TALLARIAClient
	{
        public static string Token { get; set; }
		public static bool IsAuthenticated => !string.IsNullOrEmpty(Token);

		public static RestClient Get()
		{
			var options = new RestClientOptions(Requests.RoutesManager.Domain)
			{
				Expect100Continue = false,
			};


			var client = new RestClient(options,
				configureSerialization: s => s.UseSystemTextJson(new JsonSerializerOptions()));

			if (IsAuthenticated)
			{
				client.AddDefaultHeader("Authorization", "Bearer " + Token);
			}
			return client;
		}

		public static void PurgeAuthentication()
		{
			Token = null;
		}

		public static void SetAuthentication(RestResponse<LoginResponseObj> response)
		{
			// Expects response.Data to be non-null; Authenticate calls this only after checking
			// that.
			Token = response.Data.accessToken;
		}
	}
}
