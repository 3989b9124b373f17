/*
 * Extracts the RSA modulus and exponent from a base64 DER SubjectPublicKeyInfo by driving Mono's
 * ASN.1 parser through reflection; both ref arguments are overwritten and their incoming values
 * ignored.
 */
using System;
using System.Reflection;
using UnityEngine;
using System.Security.Cryptography;

public class RSA
{
    public static void SimpleParseASN1(string publicKey, ref byte[] modulus, ref byte[] exponent)
    {
        byte[] pub_key_der = Convert.FromBase64String(publicKey);

        // If this type is not present at runtime, GetType returns null and the next line throws.
        Type mono_lib = Type.GetType("Mono.Security.ASN1");
        ConstructorInfo mono_c = mono_lib.GetConstructor(new Type[] { typeof(byte[]) });
        PropertyInfo encoded_prop = mono_lib.GetProperty("Value");
        PropertyInfo key_part = mono_lib.GetProperty("Item");

        object asn1 = mono_c.Invoke(new object[] {pub_key_der});
        object key = key_part.GetValue(asn1, new object[] {1});
        byte[] array_key = (byte[]) encoded_prop.GetValue(key, null);
        // Element 1 is the key BIT STRING; its first byte counts unused bits, so skipping it
        // leaves the inner sequence of modulus then exponent.
        byte[] buf = new byte [(array_key.Length) - 1];
        Array.Copy(array_key, 1, buf, 0, array_key.Length - 1);

        asn1 = mono_c.Invoke(new object [] {buf});
        object mod = key_part.GetValue(asn1, new object[] {0});
        object exp = key_part.GetValue(asn1, new object[] {1});
        modulus = (byte[]) encoded_prop.GetValue(mod, null);
        exponent = (byte[]) encoded_prop.GetValue(exp, null);
    }
}
