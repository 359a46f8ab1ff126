/*
 * Connection and signing settings read by every PurchaseClient call, with defaults of SHA-256
 * signing and a LifePeriod of 420. The per-table reference map is XML-serialized through an array
 * of key/value items, because XmlSerializer cannot handle a Dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Clients.Method.Models;

public class MethodConfig
{
    public string Server {get; set; } = null!;
    
    public int Sector {get; set; }
    
    public int Currency {get; set; }
    
    public int LifePeriod { get; set; } = 420;
    
    public string Key {get; set; } = null!;
    
    public bool UseSHA256 {get; set; } = true;
    
    public string? MtdRef { get; set; }
    /// <summary>
    /// Kept out of XML; TablesMtdRefSerializable stands in for it.
    /// </summary>
    [XmlIgnore]
    public Dictionary<Guid, string> TablesMtdRef { get; set; } = new();
    [XmlArray("TablesMtdRef")]
    [XmlArrayItem("TableRef")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public TableRefItem[] TablesMtdRefSerializable
    {
        // Each read builds a new array, so changing its items does not change the map.
        get => TablesMtdRef.Select(kv => new TableRefItem { Key = kv.Key, Value = kv.Value }).ToArray();
        // A null array yields an empty map, and duplicate Guid keys make ToDictionary throw.
        set => TablesMtdRef = value?.ToDictionary(x => x.Key, x => x.Value) ?? new Dictionary<Guid, string>();
    }
}

public class TableRefItem
{
    public Guid Key { get; set; }
    public string Value { get; set; } = null!;
}
