// Registers an order with the gateway named in method.xml, opens its purchase page, reverses it
// and reads it back. Arguments: amount, description.
using System;
using System.IO;
using System.Xml.Serialization;
using Clients.Method.Base;
using Clients.Method.Clients;
using Clients.Method.Models;
using LazyCache;
using RestSharp;
using Serilog;

// Reads method.xml from the application's base directory, not the working directory, so the file
// has to sit beside the built program.
using var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "method.xml"));
var config = (MethodConfig)new XmlSerializer(typeof(MethodConfig)).Deserialize(stream)!;
// The amount comes from args[0] and the description from args[1]; a missing argument or a
// non-integer amount throws before any request is sent.
var amount = int.Parse(args[0]);

var logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
var client = new PurchaseClient(new MethodAuthenticator(config, logger), config, logger, new CachingService());

// Each step sends only the id from this registration, and Reverse later gets back the same amount
// that was registered here.
var registered = client.Register(amount, args[1], config.MtdRef);
if (Failed(registered)) return 1;
var id = registered.Data!.Id;
Print("Registered", registered.Data);

Console.WriteLine($"Link: {client.GetPurchaseLink(id)}");

var page = client.Purchase(id);
if (Failed(page)) return 1;
Console.WriteLine($"Purchase page: status {(int)page.StatusCode}: {page.Content}");

var order = client.GetOrder(id);
if (Failed(order)) return 1;
Print("Order", order.Data!);

var reversed = client.Reverse(id, amount);
if (Failed(reversed)) return 1;
Console.WriteLine($"Operation {reversed.Data!.Id}: state {reversed.Data.State}, order {reversed.Data.OrderId} {reversed.Data.OrderState}");

// The order is read a second time so that its state after the reversal is printed.
order = client.GetOrder(id);
if (Failed(order)) return 1;
Print("Order", order.Data!);
return 0;

static void Print(string title, Order order) =>
    Console.WriteLine($"{title}: order {order.Id}, state {order.State}, amount {order.Amount} ({order.Currency}), {order.Description}");

// A response counts as failed only when ErrorException is set; the status code is not looked at,
// and on failure the raw body is printed with the message and the program exits with 1.
static bool Failed(RestResponse response)
{
    if (response.ErrorException == null)
    {
        return false;
    }

    Console.WriteLine($"Failed: {response.ErrorException.Message} {response.Content}");
    return true;
}
