/*
 * XML-mapped result of a reverse call. Both order_state and state parse into OrderState, and date
 * is kept as raw text.
 */
using System.Xml.Serialization;
using Clients.Method.Enums;

namespace Clients.Method.Models;

[XmlRoot("operation")]
public class Operation
{
    [XmlElement("order_id")]
    public long OrderId { get; set; }
    
    [XmlElement("order_state")]
    public OrderState OrderState { get; set; }
    
    [XmlElement("id")]
    public long Id { get; set; }
    
    [XmlElement("date")]
    public string Date { get; set; } = null!;
    
    [XmlElement("state")]
    public OrderState State { get; set; }
}
