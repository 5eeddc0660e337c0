using System.Security.Cryptography;
using System.Text;

namespace Welvano
{
    public static class ClsCrypExt
    {
        // SHA-256 of the SHA-256 of the text, as lowercase hex: how passwords are stored.
        public static string DoubleHashString(string texto)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(sha.ComputeHash(Encoding.UTF8.GetBytes(texto)));
                var hex = new StringBuilder();
                foreach (byte b in hash) { hex.Append(b.ToString("x2")); }
                return hex.ToString();
            }
        }
    }
}
