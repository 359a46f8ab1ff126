// Stand-in for the card payment gateway that PurchaseClient calls. Arguments: prefix, sector, key.
using System;
using System.Threading;
using Gateway;

using var gateway = new GatewayServer(args[0], args[1], args[2]);
Console.WriteLine($"Gateway stand-in listening on {args[0]}");
Thread.Sleep(Timeout.Infinite);
