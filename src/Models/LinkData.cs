/*
 * Link details read from JSON; the sbpOperationId key maps to OperationId, alongside the link and
 * nspkLink strings.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Clients.Method.Models;

public class LinkData
{
    [JsonProperty("sbpOperationId")]
    public string OperationId {get; set; } = null!;
    
    [JsonProperty("link")]
    public string Link { get; set; } = null!;
    
    [JsonProperty("nspkLink")]
    public string NspkLink { get; set; } = null!;
}
