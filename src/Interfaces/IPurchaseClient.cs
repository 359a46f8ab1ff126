/*
 * Contract implemented by PurchaseClient: four calls returning RestSharp responses, which carry
 * failures there, and one that only builds a payment link.
 */
using Clients.Method.Enums;
using Clients.Method.Models;
using RestSharp;

namespace Clients.Method.Interfaces;

public interface IPurchaseClient
{
    RestResponse Purchase(long registerId);
    
    RestResponse<Order> Register(int amount, string description, string? mtdRef = null);
    
    RestResponse<Order> GetOrder(long registerId);
    
    RestResponse<Operation> Reverse(long registerId, int amount);
    
    string GetPurchaseLink(long registerId);
    
}
