/*
 * Exposes the integration's on/off switch, read live from CyroNorivityHelper on every access.
 */
namespace CyroNor.TALLARIA.Requests
{
    public static class BaseHelper
    {
        public static bool IsActive => CyroNorivityHelper.IsActive;
    }
}
