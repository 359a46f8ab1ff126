/*
 * Shared base for the service clients. The constructor stores the config, logger and cache, then
 * builds one RestClient that derived clients send their requests through. That client uses the
 * given authenticator, the configured server as its base URL, and Newtonsoft JSON.
 */
using System;
using LazyCache;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using MethodConfig = Clients.Method.Models.MethodConfig;

namespace Clients.Method.Base;

public abstract class BaseMethodClient
{
    public RestClient RestClient { get; private set; }
    public MethodConfig Configuration { get; private set; }
    public Serilog.ILogger Logger { get; private set; }
    public IAppCache AppCache { get; private set; }
    
    protected BaseMethodClient(MethodAuthenticator authenticator, MethodConfig configuration, Serilog.ILogger logger, IAppCache appCache)
    {
        // This is a static ServicePointManager setting, so it applies process-wide rather than to
        // this client alone, and every constructor call sets it again.
        System.Net.ServicePointManager.UseNagleAlgorithm = false;

        Configuration = configuration;
        Logger = logger;
        AppCache = appCache;
        
        // The client-wide limit is 30 000 ms, and PurchaseClient requests set their own 20 000 ms.
        // With ThrowOnDeserializationError off, a body that fails to parse leaves Data unset
        // instead of throwing.
        var options = new RestClientOptions
        {
            BaseUrl = new Uri(Configuration.Server),
            MaxTimeout = (int)TimeSpan.FromSeconds(30).TotalMilliseconds,
            FollowRedirects = true,
            MaxRedirects = 2,
            ThrowOnDeserializationError = false,
            Expect100Continue = true
        };
        
        RestClient = new RestClient(options);
        RestClient.Authenticator = authenticator;
        RestClient.UseNewtonsoftJson();
    }
}
