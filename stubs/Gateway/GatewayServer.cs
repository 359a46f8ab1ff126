// Stand-in for the card payment gateway that PurchaseClient calls: it serves webapi/Register, Order,
// Purchase and Reverse for one sector and key, keeps orders in memory and never takes a payment.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Gateway;

public class GatewayServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly List<StoredOrder> _orders = new();
    private readonly string _sector;
    private readonly string _key;
    private long _lastOperationId;

    public GatewayServer(string prefix, string sector, string key)
    {
        _sector = sector;
        _key = key;
        _listener.Prefixes.Add(prefix);
        _listener.Start();
        Task.Run(Serve);
    }

    public void Dispose() => _listener.Close();

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.GetContext();
            }
            catch (Exception ex) when (ex is HttpListenerException or ObjectDisposedException)
            {
                return;
            }

            try
            {
                var (contentType, body) = Answer(context.Request);
                Write(context.Response, 200, contentType, body);
            }
            catch (Exception ex) when (ex is InvalidOperationException or FormatException or OverflowException)
            {
                Write(context.Response, 400, "text/plain", ex.Message);
            }
        }
    }

    private (string ContentType, string Body) Answer(HttpListenerRequest request)
    {
        var query = request.QueryString;
        string Field(string name) => query[name] ?? throw new FormatException($"{name} is missing");

        if (Field("sector") != _sector)
        {
            throw new InvalidOperationException($"unknown sector {Field("sector")}");
        }

        switch (request.Url!.Segments.Last())
        {
            case "Register":
                Verify(Field("signature"), Field("sector"), Field("amount"), Field("currency"));
                var registered = new StoredOrder
                {
                    Id = _orders.Count + 1,
                    Amount = int.Parse(Field("amount")),
                    Currency = int.Parse(Field("currency")),
                    LifePeriod = int.Parse(query["life_period"] ?? "0"),
                    Description = query["description"] ?? string.Empty,
                    Reference = query["mtd_ref"] ?? string.Empty,
                    Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                };
                _orders.Add(registered);
                return ("application/xml", ToXml(registered));
            case "Order":
                Verify(Field("signature"), Field("sector"), Field("id"));
                return ("application/xml", ToXml(Find(Field("id"))));
            case "Purchase":
                Verify(Field("signature"), Field("sector"), Field("id"));
                var order = Find(Field("id"));
                return ("text/html", $"<html><body><h1>Order {order.Id}</h1><p>Amount {order.Amount} ({order.Currency})</p>" +
                    $"<p>{WebUtility.HtmlEncode(order.Description)}</p></body></html>");
            case "Reverse":
                Verify(Field("signature"), Field("sector"), Field("id"), Field("amount"), Field("currency"));
                var reversed = Find(Field("id"));
                if (int.Parse(Field("amount")) != reversed.Amount || int.Parse(Field("currency")) != reversed.Currency)
                {
                    throw new InvalidOperationException($"amount or currency differs from order {reversed.Id}");
                }

                reversed.State = "CANCELED";
                return ("application/xml", new XElement("operation",
                    new XElement("order_id", reversed.Id),
                    new XElement("order_state", reversed.State),
                    new XElement("id", ++_lastOperationId),
                    new XElement("date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)),
                    new XElement("state", "APPROVED")).ToString());
            default:
                throw new InvalidOperationException($"unknown path {request.Url.AbsolutePath}");
        }
    }

    // The fields' text joined, then the key; Base64 of the lowercase hex digest, SHA-256 or MD5.
    private void Verify(string signature, params string[] fields)
    {
        var bytes = Encoding.UTF8.GetBytes(string.Concat(fields) + _key);
        string Encode(byte[] hash) => Convert.ToBase64String(Encoding.ASCII.GetBytes(Convert.ToHexStringLower(hash)));

        if (signature != Encode(SHA256.HashData(bytes)) && signature != Encode(MD5.HashData(bytes)))
        {
            throw new InvalidOperationException("wrong signature");
        }
    }

    private StoredOrder Find(string id)
    {
        var index = long.Parse(id) - 1;
        return index >= 0 && index < _orders.Count ? _orders[(int)index] : throw new InvalidOperationException($"unknown order {id}");
    }

    private static string ToXml(StoredOrder order) => new XElement("order",
        new XElement("id", order.Id),
        new XElement("state", order.State),
        new XElement("inprogress", 0),
        new XElement("date", order.Date),
        new XElement("amount", order.Amount),
        new XElement("currency", order.Currency),
        new XElement("life_period", order.LifePeriod),
        new XElement("reference", order.Reference),
        new XElement("description", order.Description),
        new XElement("url", string.Empty),
        new XElement("parameters"),
        new XElement("signature", string.Empty)).ToString();

    private static void Write(HttpListenerResponse response, int status, string contentType, string body)
    {
        var bytes = Encoding.UTF8.GetBytes(body);
        response.StatusCode = status;
        response.ContentType = $"{contentType}; charset=utf-8";
        response.OutputStream.Write(bytes);
        response.Close();
    }

    private sealed class StoredOrder
    {
        public long Id { get; init; }
        public string State { get; set; } = "REGISTERED";
        public int Amount { get; init; }
        public int Currency { get; init; }
        public int LifePeriod { get; init; }
        public string Description { get; init; } = string.Empty;
        public string Reference { get; init; } = string.Empty;
        public string Date { get; init; } = string.Empty;
    }
}
