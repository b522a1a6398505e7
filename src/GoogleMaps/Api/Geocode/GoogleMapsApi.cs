/*
 * Sends an address to a geocoding endpoint over HTTP and maps the JSON reply onto the small
 * response classes below. Get builds the URL from GoogleMapsWrapper's GeocodeUrl and ApiKey and
 * throws on any non-OK status. TryGet wraps Get and turns every exception into null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using RestSharp;

namespace CyroNor.GoogleMaps.Api.Geocode
{
	public static class Geocode
	{
		public static async Task<GeocodeResponse> Get(string address)
		{
			using (var client = new RestClient())
			{
				// The address is escaped, so '&' or '#' in it stays part of the address.
				var request = new RestRequest($@"{GoogleMapsWrapper.GeocodeUrl}?address={Uri.EscapeDataString(address)}&key={GoogleMapsWrapper.ApiKey}");
				var response = await client.ExecuteAsync<GeocodeResponse>(request);

				// Only HTTP 200 passes, and the thrown message carries the raw response body.
				if (response.StatusCode != HttpStatusCode.OK)
				{
					throw new Exception("Some Error Occured " + response.Content);
				}

				return response.Data;
			}
		}

		/// <summary>
		/// Any exception from Get, including the non-OK status one, becomes a null return.
		/// </summary>
		public static async Task<GeocodeResponse> TryGet(string address)
		{
			try
			{
				var response = await Get(address);
				return response;
			}

			catch
			{
				return null;
			}
		}
	}

	public class GeocodeResponse
	{
		public List<GeocodeResult> results { get; set; }
	}

	public class GeocodeResult
	{
		public string formatted_address { get; set; }
		public GeocodeGeometry geometry { get; set; }
	}

	public class GeocodeGeometry
	{
		public GeocodeLocation location { get; set; }
	}

	public class GeocodeLocation
	{
		public double lat { get; set; }
		public double lng { get; set; }
	}
}
