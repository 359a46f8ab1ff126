using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Clients.Method.Handlers;

/// <summary>
/// Builds request signatures by concatenating the key fields and the merchant key, hashing them,
/// and Base64-encoding the lowercase hex digest.
/// </summary>
public static class SignatureHandler
{
    public static string GetSignature(bool useSHA256 = true, params object[] values)
    {
        if (useSHA256)
        {
            return GetSHA256Signature(values);
        }
    
        return GetMD5Signature(values);
    }
    
    private static string GetMD5Signature(params object[] values)
    {
        // Null or empty items are dropped, so an empty description or key contributes nothing and
        // argument order alone fixes the signed string, e.g. sector 5, id 42, key "k" gives
        // "542k".
        var rawSignature = string.Join(string.Empty, values.Select(item => item.ToString()).Where(item => !string.IsNullOrEmpty(item)));
        
        var inputBytes = Encoding.UTF8.GetBytes(rawSignature);

        using var md5 = MD5.Create();
        var hashBytes = md5.ComputeHash(inputBytes);

        // Convert each byte of the hash to a hexadecimal string
        var sb = new StringBuilder();
        foreach (var b in hashBytes)
        {
            sb.Append(b.ToString("x2")); // "x2" formats the byte as a hexadecimal string
        }
        
        // The hex text, not the raw hash, is Base64-encoded, so the result is 44 characters for
        // MD5 and 88 for SHA-256.
        return Convert.ToBase64String(Encoding.ASCII.GetBytes(sb.ToString()));
    }
    
    private static string GetSHA256Signature(params object[] values)
    {
        // Any null item throws here, because ToString is called before the empty filter runs.
        var rawSignature = string.Join(string.Empty, values.Select(item => item.ToString()).Where(item => !string.IsNullOrEmpty(item)));
        
        var inputBytes = Encoding.UTF8.GetBytes(rawSignature);

        using var sha256 = SHA256.Create();
        var hashBytes = sha256.ComputeHash(inputBytes);

        // Convert each byte of the hash to a hexadecimal string
        var sb = new StringBuilder();
        foreach (var b in hashBytes)
        {
            sb.Append(b.ToString("x2")); // "x2" formats the byte as a hexadecimal string
        }
        
        return Convert.ToBase64String(Encoding.ASCII.GetBytes(sb.ToString()));
    }
}
