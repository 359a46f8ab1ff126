/*
 * Plugs into RestClient as its authenticator but changes nothing on a request: Authenticate
 * returns an already completed ValueTask. Each PurchaseClient request carries its own signature
 * query parameter instead.
 */
using System;
using System.Threading.Tasks;
using Clients.Method.Models;
using RestSharp;
using RestSharp.Authenticators;
using Serilog;
using ILogger = Serilog.ILogger;

namespace Clients.Method.Base;

public class MethodAuthenticator(MethodConfig configuration, ILogger logger) : IAuthenticator
{
    public ILogger? Logger { get; } = logger;
    public MethodConfig Configuration { get; } = configuration;

    public ValueTask Authenticate(RestClient client, RestRequest request)
    {
        try
        {
            return new ValueTask();
        }
        catch (Exception ex)
        {
            Logger?.Error(ex, "Authentication failed: {ErrorMessage}", ex.Message);
            return new ValueTask(Task.FromException(ex)); // Return a failed ValueTask
        }
    }
}
