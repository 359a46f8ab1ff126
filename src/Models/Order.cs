/*
 * XML-mapped order returned by register and order lookups, covering id, state, amount, currency,
 * life period, reference, description, URL, signature and name/value parameters.
 */
using System.Xml.Serialization;
using Clients.Method.Enums;

namespace Clients.Method.Models;

[XmlRoot("order")]
public class Order
{
    [XmlElement("id")]
    public long Id { get; set; }
    
    [XmlElement("state")]
    public OrderState State { get; set; }
    
    /// <summary>
    /// Kept as an int rather than a bool, so any numeric value from the response is preserved.
    /// </summary>
    [XmlElement("inprogress")]
    public int InProgress { get; set; }
    
    /// <summary>
    /// Stored as received, with no parsing into a date type.
    /// </summary>
    [XmlElement("date")]
    public string Date { get; set; } = null!;
    
    [XmlElement("amount")]
    public int Amount { get; set; }
    
    [XmlElement("currency")]
    public int Currency { get; set; }
    
    [XmlElement("life_period")]
    public int LifePeriod { get; set; }
    
    [XmlElement("reference")]
    public string Reference { get; set; } = null!;
    
    [XmlElement("description")]
    public string Description { get; set; } = null!;
    
    [XmlElement("url")]
    public string Url { get; set; } = null!;
    
    /// <summary>
    /// Read from a parameters element holding repeated parameter items.
    /// </summary>
    [XmlArray("parameters")]
    [XmlArrayItem("parameter")]
    public OrderParameter[] Parameters { get; set; } = null!;
    
    [XmlElement("signature")]
    public string Signature { get; set; } = null!;
}
