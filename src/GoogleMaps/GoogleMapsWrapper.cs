/*
 * Reads map settings from AppSettings and offers two services. GetHTML fills placeholders in a map
 * page template on disk with the key and the center coordinates. GetLocationFrom turns an address
 * into the coordinates of the first geocoded result. Each property reads its setting again on
 * every access.
 */
using CyroNor.GoogleMaps.Api.Geocode;
using ERP.Domain.Components;
using ERP.Domain.Components.Exporter;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace CyroNor.GoogleMaps
{
	public class GoogleMapsWrapper
	{
		/// <summary>
		/// An empty or missing key disables geocoding, so GetLocationFrom returns null without
		/// sending a request.
		/// </summary>
		public static bool IsActive => !string.IsNullOrEmpty(ApiKey);
		public static string ApiKey => AppSettings.GetValue("Trips.MapKey");
		public static double CenterLatitude => AppSettings.GetValue<double>("Trips.CenterLatitude");
		public static double CenterLongitude => AppSettings.GetValue<double>("Trips.CenterLongitude");
		public static string GeocodeUrl => AppSettings.GetValue("CyroNor.GoogleMaps.GeocodeURL") ?? "https://maps.googleapis.com/maps/api/geocode/json";

		public static string GetHTML()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string path = Path.Combine(DynaAssetsManager.GetClientUtilitiesPath(), "GoogleMaps", "Map.html");
			using (StreamReader file = new StreamReader(path))
			{
				while (!file.EndOfStream)
				{
					string line = file.ReadLine();
					stringBuilder.AppendLine(line);
				}
			}

			// Invariant culture keeps a dot as the decimal separator, e.g. 45.5 rather than 45,5,
			// whatever the server locale.
			return stringBuilder.ToString().Replace("PARAM_apiKey", ApiKey).Replace("PARAM_centerLat", CenterLatitude.ToString(CultureInfo.InvariantCulture)).Replace("PARAM_centerLng", CenterLongitude.ToString(CultureInfo.InvariantCulture));
		}

		public static async Task<GeocodeLocation> GetLocationFrom(string address)
		{
			if (!IsActive)
			{
				return null;
			}
			GeocodeResponse response = await Geocode.TryGet(address);
			// Only the first result is used; null is returned when the request failed, nothing
			// matched or the result has no geometry.
			if (response != null && response.results.Any())
			{
				GeocodeResult firstResult = response.results[0];
				if (firstResult.geometry != null)
				{
					return firstResult.geometry.location;
				}
			}
			return null;

		}
	}
}
