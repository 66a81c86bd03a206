using System;
using System.Security.Cryptography;
using System.Text;

namespace LorsaNia.Security
{
    /// <summary>
    /// Cifra simétrica determinística (TripleDES, chave e IV fixos): as passwords são comparadas cifradas
    /// em SQL, por isso o mesmo texto dá sempre o mesmo resultado. O texto cifrado é Base64 (sem plicas).
    /// </summary>
    public static class Crypt
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("LorsaNia.Security.3DES.K");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("LNSec.IV");

        private static string Transform(string value, bool encrypt)
        {
            if (value == null)
                return null;
            using (TripleDES des = TripleDES.Create())
            using (ICryptoTransform t = encrypt ? des.CreateEncryptor(Key, IV) : des.CreateDecryptor(Key, IV))
            {
                byte[] input = encrypt ? Encoding.UTF8.GetBytes(value) : Convert.FromBase64String(value);
                byte[] output = t.TransformFinalBlock(input, 0, input.Length);
                return encrypt ? Convert.ToBase64String(output) : Encoding.UTF8.GetString(output);
            }
        }

        public static string EncryptTripleDES(string value)
        {
            return Transform(value, true);
        }

        public static string DecryptTripleDES(string value)
        {
            return Transform(value, false);
        }

        public static string HashMD5(string value)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? "")))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}

namespace LorsaNia.Security.System
{
    /// <summary>Marca o espaço de nomes LorsaNia.Security.System que os chamadores importam.</summary>
    internal static class NamespaceMarker
    {
    }
}
