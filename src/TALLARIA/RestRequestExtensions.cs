/*
 * Adds each public property of the body's runtime type to a request as an HTTP header named after
 * that property.
 */
using RestSharp;

namespace CyroNor.TALLARIA
{
    public static class RestRequestExtensions
    {
        public static void AddJsonBodyAsHttpHeaders(this RestRequest request, object body)
        {
            foreach (var property in body.GetType().GetProperties())
            {
                request.AddParameter(property.Name, body.GetType().GetProperty(property.Name).GetValue(body), ParameterType.HttpHeader, true);
            }
        }
    }
}
