/*
 * Calls the payment web API's register, purchase, order and reverse endpoints, and builds a
 * purchase link. Each method reads sector and key, plus currency where needed, from Configuration.
 * It computes a signature with SignatureHandler over a fixed, ordered subset of the values, then
 * sends a POST through the inherited RestClient with every value as a URL-encoded query parameter.
 * Exceptions are logged and returned inside an error response rather than thrown. GetPurchaseLink
 * is the exception: it has no catch, sends nothing and only formats a URL.
 */
using System;
using Clients.General.Extensions;
using Clients.Method.Base;
using Clients.Method.Handlers;
using Clients.Method.Interfaces;
using Clients.Method.Models;
using LazyCache;
using RestSharp;
using Serilog;
using ILogger = Serilog.ILogger;

namespace Clients.Method.Clients;

public class PurchaseClient : BaseMethodClient, IPurchaseClient
{
    public PurchaseClient(MethodAuthenticator authenticator, 
        MethodConfig configuration, ILogger logger, IAppCache appCache) : base(authenticator, configuration, logger, appCache)
    {
        // Logs selected config fields at debug level; Key is deliberately left out of the
        // anonymous object, so it never reaches the log.
        logger.Debug("[{Client}] При инициализации клиента был передан следующий конфиг: {@Config}", nameof(PurchaseClient),
            new { configuration.Server, configuration.Sector, configuration.Currency, configuration.LifePeriod, configuration.UseSHA256, configuration.MtdRef, configuration.TablesMtdRef });
    }
    
    /// <summary>
    /// Looks up an order by its register id, and the response body is parsed as an Order.
    /// </summary>
    public RestResponse<Order> GetOrder(long registerId)
    {
        try
        {
            var sector = Configuration.Sector;
            var key = Configuration.Key;
            // mode is sent as a query parameter but is not part of the signature.
            var mode = 1;
            // Values are joined by ToString in argument order, skipping empty strings. So sector
            // 5, id 42 and key "k" hash the string "542k". The lowercase hex digest is then
            // Base64-encoded: 64 hex characters become 88 for SHA-256, and 32 become 44 for MD5.
            var signature = SignatureHandler.GetSignature(Configuration.UseSHA256, sector,registerId,key);

            // nameof(Order) resolves the resource to webapi/Order, and the 20 000 ms timeout
            // overrides the client's 30 000 ms.
            var request = new RestRequest
            {
                Resource = $"webapi/{nameof(Order)}",
                Method = RestSharp.Method.Post,
                Timeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds
            }
                .AddQueryParameter("signature", signature, true)
                .AddQueryParameter("sector", sector, true)
                .AddQueryParameter("id", registerId, true)
                .AddQueryParameter("mode", mode, true);

            // Network and HTTP failures come back inside the response, so callers must check
            // IsSuccessful and whether Data is null, not only rely on exceptions.
            var response = RestClient.Execute<Order>(request);
            
            // Logs the raw body text, not the parsed Order.
            Logger.Information("Проверка информации по платежу {RegisterId}: {@Order}", registerId, response.Content);
            return response;
        }
        catch (Exception ex)
        {
            // Anything thrown above is wrapped into a response carrying the exception instead of
            // propagating. One example is a NullReferenceException from a null Key while the
            // signature is built.
            Logger.Error(ex, "{ErrorMessage}", ex.Message);

            var response = new RestResponse<Order>
            {
                ErrorException = ex,
                ErrorMessage = ex.Message
            };
            
            return response;
        }
    }

    /// <summary>
    /// Builds the purchase URL without sending a request, signed exactly like GetOrder (sector, id,
    /// key). With no try/catch, a null Key throws to the caller.
    /// </summary>
    public string GetPurchaseLink(long registerId)
    {
        var sector = Configuration.Sector;
        var key = Configuration.Key;
        var signature = SignatureHandler.GetSignature(Configuration.UseSHA256, sector,registerId,key);
        
        // Setting Path replaces any path segment already present in Server, so the link always
        // points at /webapi/Purchase on that host.
        var uriBuilder = new UriBuilder(Configuration.Server)
        {
            Path = $"webapi/{nameof(Purchase)}",
            Query = $"signature={signature}&sector={sector}&id={registerId}"
        };

        var link = uriBuilder.Uri.ToString();
        
        Logger.Information("Платежная ссылка для заказа {OrderId}: {Link}", registerId, link);
        
        return link;
    }
    
    /// <summary>
    /// Sends the purchase request with the same three signed parameters as the link and returns the
    /// untyped response without parsing it.
    /// </summary>
    public RestResponse Purchase(long registerId)
    {
        try
        {
            var sector = Configuration.Sector;
            var key = Configuration.Key;
            var signature = SignatureHandler.GetSignature(Configuration.UseSHA256, sector,registerId,key);
        
            var request = new RestRequest
            {
                Resource = $"webapi/{nameof(Purchase)}",
                Method = RestSharp.Method.Post,
                Timeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds
            }
                .AddQueryParameter("signature", signature, true)
                .AddQueryParameter("sector", sector, true)
                .AddQueryParameter("id", registerId, true);
            
            return RestClient.Execute(request);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "{ErrorMessage}", ex.Message);

            var response = new RestResponse
            {
                ErrorException = ex,
                ErrorMessage = ex.Message
            };
            
            return response;
        }
    }

    /// <summary>
    /// Registers a new order. Only sector, amount, currency and key are signed; description,
    /// life_period and the optional mtd_ref are sent unsigned.
    /// </summary>
    public RestResponse<Order> Register(int amount, string description,
        string? mtdRef = null)
    {
        // Logs the config again on every call, still without Key.
        Logger.Debug("[{Client}] В методе регистрации платежа задейстовован конфиг: {@Config}", nameof(PurchaseClient),
            new { Configuration.Server, Configuration.Sector, Configuration.Currency, Configuration.LifePeriod, Configuration.UseSHA256, Configuration.MtdRef, Configuration.TablesMtdRef });
        try
        {
            var sector = Configuration.Sector;
            var currency = Configuration.Currency;
            var lifePeriod = Configuration.LifePeriod;
            var key = Configuration.Key;
            // Example: sector 5, amount 1000, currency 7 and key "k" hash the string "510007k".
            var signature = SignatureHandler.GetSignature(Configuration.UseSHA256, sector,amount,currency,key);

            var request = new RestRequest
            {
                Resource = $"webapi/{nameof(Register)}",
                Method = RestSharp.Method.Post,
                Timeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds
            }
                .AddQueryParameter("signature", signature, true)
                .AddQueryParameter("sector", sector, true)
                .AddQueryParameter("amount", amount, true)
                .AddQueryParameter("currency", currency, true)
                .AddQueryParameter("description", description, true)
                .AddQueryParameter("life_period", lifePeriod, true);

            // A null or empty mtdRef leaves the mtd_ref parameter out of the request entirely.
            if (!string.IsNullOrEmpty(mtdRef))
            {
                request.AddQueryParameter("mtd_ref", mtdRef, true);
            }
            
            // BuildUri gives the full URL with the signature and every query value, written at
            // debug level before sending.
            Logger.Debug("[{Client}] Uri запроса перед отправкой: {Uri}", nameof(PurchaseClient), RestClient.BuildUri(request).ToString());
            // Uses an Execute overload from the imported extensions that also takes the logger.
            var response = RestClient.Execute<Order>(request, Logger);
            Logger.Information("Регистрация платежа: {@Order}", response.Content);
            return response;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "{ErrorMessage}", ex.Message);

            var response = new RestResponse<Order>
            {
                ErrorException = ex,
                ErrorMessage = ex.Message
            };
            
            return response;
        }
    }
    
    
    
    /// <summary>
    /// Calls the reverse endpoint for an order id and amount. The signature covers sector, id,
    /// amount, currency and key in that order, and the body is parsed as an Operation.
    /// </summary>
    public RestResponse<Operation> Reverse(long registerId, int amount)
    {
        try
        {
            var sector = Configuration.Sector;
            var currency = Configuration.Currency;
            var key = Configuration.Key;
            var signature = SignatureHandler.GetSignature(Configuration.UseSHA256, sector,registerId,amount,currency,key);

            var request = new RestRequest
            {
                Resource = $"webapi/{nameof(Reverse)}",
                Method = RestSharp.Method.Post,
                Timeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds
            }
                .AddQueryParameter("signature", signature, true)
                .AddQueryParameter("sector", sector, true)
                .AddQueryParameter("id", registerId, true)
                .AddQueryParameter("amount", amount, true)
                .AddQueryParameter("currency", currency, true);

            var response = RestClient.Execute<Operation>(request, Logger);
            Logger.Information("Отмена платежа {RegisterId}: {@Operation}", registerId, response.Content);
            return response;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "{ErrorMessage}", ex.Message);

            var response = new RestResponse<Operation>
            {
                ErrorException = ex,
                ErrorMessage = ex.Message
            };
            
            return response;
        }
    }
}
