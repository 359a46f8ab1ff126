/*
 * Runs PurchaseClient against an in-process GatewayServer on a free loopback port and checks
 * registering, reading back, the purchase page and link, reversing, both signature digests, how
 * failures are reported and the XML round trip of MethodConfig. GatewayFixture starts one server
 * for the whole test class with sector "5" and key "k", and each Client call builds a fresh
 * PurchaseClient whose config matches those values unless a test overrides the key, digest or
 * server. The server keeps orders between tests, so each test uses the id from its own Register
 * call rather than a fixed number.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Clients.Method.Base;
using Clients.Method.Clients;
using Clients.Method.Enums;
using Clients.Method.Handlers;
using Clients.Method.Models;
using Gateway;
using LazyCache;
using Serilog;
using Xunit;

namespace Clients.Method.Tests;

public sealed class GatewayFixture : IDisposable
{
    public string Server { get; } = FreeServer();

    private readonly GatewayServer _gateway;

    /// <summary>
    /// HttpListener only accepts a prefix ending in "/", so one is added to the base address that
    /// the clients use.
    /// </summary>
    public GatewayFixture() => _gateway = new GatewayServer(Server + "/", "5", "k");

    public void Dispose() => _gateway.Dispose();

    /// <summary>
    /// Binding to port 0 lets the system choose a free port; the probe is stopped at once so the
    /// port is released for the real server, or is left with nothing listening, as the failure test
    /// needs.
    /// </summary>
    public static string FreeServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return $"http://127.0.0.1:{port}";
    }
}

public class PurchaseClientTests(GatewayFixture gateway) : IClassFixture<GatewayFixture>
{
    private PurchaseClient Client(string key = "k", bool useSha256 = true, string? server = null)
    {
        // Sector 5 and key "k" must match the fixture, or the gateway rejects the call.
        var config = new MethodConfig { Server = server ?? gateway.Server, Sector = 5, Currency = 643, Key = key, UseSHA256 = useSha256 };
        var logger = new LoggerConfiguration().CreateLogger();
        return new PurchaseClient(new MethodAuthenticator(config, logger), config, logger, new CachingService());
    }

    [Fact]
    public void Register_ReturnsRegisteredOrder()
    {
        var order = Client().Register(1500, "Tea").Data!;

        Assert.True(order.Id > 0);
        Assert.Equal(OrderState.REGISTERED, order.State);
        Assert.Equal(1500, order.Amount);
        Assert.Equal("Tea", order.Description);
    }

    [Fact]
    public void GetOrder_ReadsOrderBack()
    {
        var client = Client();
        var id = client.Register(700, "Coffee").Data!.Id;

        var order = client.GetOrder(id).Data!;

        Assert.Equal(id, order.Id);
        Assert.Equal(700, order.Amount);
        Assert.Equal("Coffee", order.Description);
    }

    [Fact]
    public void Purchase_ServesPageAndLeavesOrderRegistered()
    {
        var client = Client();
        var id = client.Register(1500, "Tea").Data!.Id;

        var page = client.Purchase(id);

        Assert.Equal(HttpStatusCode.OK, page.StatusCode);
        Assert.Contains("Tea", page.Content);
        // Serving the purchase page does not change the order, so its state is still REGISTERED
        // afterwards.
        Assert.Equal(OrderState.REGISTERED, client.GetOrder(id).Data!.State);
    }

    [Fact]
    public async Task GetPurchaseLink_IsAcceptedByGateway()
    {
        var client = Client();
        var link = client.GetPurchaseLink(client.Register(1500, "Tea").Data!.Id);

        using var http = new HttpClient();
        var response = await http.GetAsync(link);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
    }

    [Fact]
    public void Reverse_CancelsOrder()
    {
        var client = Client();
        var id = client.Register(1500, "Tea").Data!.Id;

        // The amount passed here must equal the registered 1500, because the gateway rejects a
        // reversal whose amount or currency differs.
        var operation = client.Reverse(id, 1500).Data!;

        Assert.Equal(OrderState.APPROVED, operation.State);
        Assert.Equal(OrderState.CANCELED, operation.OrderState);
        Assert.Equal(id, operation.OrderId);
        Assert.Equal(OrderState.CANCELED, client.GetOrder(id).Data!.State);
    }

    [Fact]
    public void SignatureHandler_SignsWithMd5OrSha256()
    {
        // The MD5 signature for sector 5, id 42 and key "k" is compared in full, but the SHA-256
        // one only by its length. 88 is the Base64 length of 64 bytes, the size of a SHA-256
        // digest written as hex.
        Assert.Equal("NzU0OTNmYmE2ZmE0ZDNmOTRjMmJiZWQ1ZmM3NzA0OTY=", SignatureHandler.GetSignature(false, 5, 42L, "k"));
        Assert.Equal(88, SignatureHandler.GetSignature(true, 5, 42L, "k").Length);

        // The gateway accepts either digest, so registering with MD5 must succeed as well.
        var response = Client(useSha256: false).Register(1500, "Tea");

        Assert.Null(response.ErrorException);
        Assert.Equal(OrderState.REGISTERED, response.Data!.State);
    }

    [Fact]
    public void Failures_ComeBackInsideResponse()
    {
        // A wrong key and a server with no listener both come back as an ErrorException inside the
        // response. A server address with no scheme instead throws UriFormatException while the
        // client is being built.
        Assert.NotNull(Client(key: "other").Register(1500, "Tea").ErrorException);
        Assert.NotNull(Client(server: GatewayFixture.FreeServer()).GetOrder(1).ErrorException);
        Assert.Throws<UriFormatException>(() => Client(server: "webapi"));
    }

    [Fact]
    public void MethodConfig_XmlRoundTripKeepsTablesMtdRef()
    {
        var table = Guid.NewGuid();
        var config = new MethodConfig { Server = gateway.Server, Key = "k" };
        config.TablesMtdRef[table] = "table-1";
        var serializer = new XmlSerializer(typeof(MethodConfig));
        using var writer = new StringWriter();
        serializer.Serialize(writer, config);

        var read = (MethodConfig)serializer.Deserialize(new StringReader(writer.ToString()))!;

        Assert.Equal("table-1", read.TablesMtdRef[table]);
    }
}
