/*
 * JSON wrapper holding a success flag and link details under the "data" key.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Clients.Method.Models;

public class Data
{
    [JsonProperty("data")]
    public LinkData LinkData { get; set; } = null!;
    
    [JsonProperty("success")]
    public bool Success {get; set; }
}
