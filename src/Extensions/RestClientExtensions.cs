using RestSharp;
using ILogger = Serilog.ILogger;

namespace Clients.General.Extensions;

public static class RestClientExtensions
{
    /// <summary>
    /// Runs RestSharp's own Execute and logs an unsuccessful response; the response is returned as it is.
    /// </summary>
    public static RestResponse<T> Execute<T>(this RestClient client, RestRequest request, ILogger logger)
    {
        var response = client.Execute<T>(request);

        if (!response.IsSuccessful)
        {
            logger.Error(response.ErrorException, "{Method} {Resource} failed with {StatusCode}: {ErrorMessage}",
                request.Method, request.Resource, response.StatusCode, response.ErrorMessage);
        }

        return response;
    }
}
