/*
 * Three parameter names, apiKey, centerLat and centerLng, valued 0 to 2.
 */
namespace CyroNor.GoogleMaps 
{
    public enum PARAMS
    {
        apiKey,
        centerLat,
        centerLng
    }
}
