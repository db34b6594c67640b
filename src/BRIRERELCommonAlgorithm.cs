/*
 * Static wrappers that forward signing and the simple byte encryption to the internal
 * implementation, and that do Base64 with Convert; Base64Decode throws a FormatException on text
 * that is not valid Base64.
 */
using System;
using Concentus.Enums;
using Concentus.Structs;

public static class BRIRERELCommonAlgorithm
{
    public static String GetSignature()
    {
        return Internal.BRIRERELAlgorithmImpl.GetSignature();
    }
    
    public static byte[] SimpleEncrypt(byte[] data)
    {
        return Internal.BRIRERELAlgorithmImpl.SimpleEncrypt(data);
    }

    public static byte[] SimpleDecrypt(byte[] data)
    {
        return Internal.BRIRERELAlgorithmImpl.SimpleDecrypt(data);
    }
    
    public static string Base64Encode(byte[] data)
    {
        return Convert.ToBase64String(data);
    }

    public static byte[] Base64Decode(string data)
    {
        return Convert.FromBase64String(data);
    }

}
