/*
 * Hashes the UTF-8 bytes of a string with SHA-1 and returns the 20-byte digest as 40 uppercase hex
 * characters.
 */
using System.Security.Cryptography;
using System.Text;

namespace MagnuM.Services.Crypto
{
    public sealed class Sha1HashGeneratorService : IHashGeneratorService
    {
        public string MakeHash(string input)
        {
            using (var provider = new SHA1Managed())
            {
                byte[] hash = provider.ComputeHash(Encoding.UTF8.GetBytes(input));

                var stringBuilder = new StringBuilder();
                // X2 writes each byte as two uppercase hex digits, so 10 becomes "0A".
                foreach (byte b in hash)
                    stringBuilder.Append(b.ToString("X2"));

                return stringBuilder.ToString();
            }
        }
    }
}
