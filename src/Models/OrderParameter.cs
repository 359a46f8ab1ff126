/*
 * One name/value pair from an order's parameter list, with both parts kept as strings.
 */
using System.Xml.Serialization;

namespace Clients.Method.Models;

public class OrderParameter
{
    [XmlElement("name")]
    public string Name { get; set; } = null!;
    
    [XmlElement("value")]
    public string Value { get; set; } = null!;
}
