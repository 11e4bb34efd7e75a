// Stand-in for the SailPlay client library's request helper (the library is not served here): sends a
// real request with RestSharp and logs it.
using RestSharp;
using Serilog;

namespace Clients.SailPlay.Extensions
{
    public static class Extensions
    {
        public static RestResponse Execute(this RestClient client, RestRequest request, ILogger logger)
        {
            logger?.Debug("Request {Method} {Resource}", request.Method, client.BuildUri(request));
            var response = client.Execute(request);
            logger?.Debug("Response {StatusCode} {ResponseStatus}: {Content}", response.StatusCode, response.ResponseStatus, response.Content);
            return response;
        }
    }
}
