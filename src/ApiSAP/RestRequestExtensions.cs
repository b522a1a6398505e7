/*
 * Copies each public property of a body object onto a RestRequest as an HTTP header, named after
 * the property and set to its current value.
 */
using ERP.Domain.Extensions;
using RestSharp;
using System.Net.Http.Headers;

namespace CyroNor.ApiSAP
{
    public static class RestRequestExtensions
    {
        public static void AddJsonBodyAsHttpHeaders(this RestRequest request, object body)
        {
            foreach (var value in body.GetType().GetProperties())
            {
                request.AddParameter(value.Name, body.GetType().GetProperty(value.Name).GetValue(body), ParameterType.HttpHeader);
            }
        }
    }
}
