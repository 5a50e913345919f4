/*
 * Encrypts and decrypts text with AES in CBC mode under a 128-bit key built from a caller-supplied
 * string, passing ciphertext around as Base64. Both public string methods run the key through
 * SetKey, which remembers the last key and rebuilds the shared encryptor and decryptor only when
 * it changes. Transform then pushes the bytes through a CryptoStream, so calls on one instance
 * share these transforms.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MagnuM.Services.Crypto
{
    public class AES128CryptoProviderServices : ICryptoService, IDisposable
    {
        private readonly Aes _aes;
        private ICryptoTransform _encryptorTransform;
        private ICryptoTransform _decryptorTransform;
        private string _key;

        public AES128CryptoProviderServices()
        {
            _aes = Aes.Create();
            // Key and block are both 128 bits, so SetKey must produce exactly 16 key bytes.
            _aes.KeySize = _aes.BlockSize = 128;
            _aes.Mode = CipherMode.CBC;
            _aes.Padding = PaddingMode.Zeros;
            _aes.IV = new byte[16];
        }

        public string DecryptString(string base64, string key)
        {
            // NUL characters are stripped from the Base64 text before it is parsed.
            base64 = base64.Replace("\0", "");
            string result = base64;
            try
            {
                byte[] data = Convert.FromBase64String(base64);
                data = DecryptData(data, key);
                result = Encoding.UTF8.GetString(data);
            }
            catch (Exception)
            {
                throw;
            }
            return result;

        }

        public string EncryptString(string str, string key)
        {
            // Pads with spaces to a multiple of 16 characters: 20 characters get 12 spaces to
            // reach 32. This matches the byte length only when each character is one UTF-8 byte.
            int length = str.Length % 16;
            byte[] data;
            if (length > 0)
            {
                for (int i = 16 - length; i > 0; i--)
                    str += " ";
            }
            data = Encoding.UTF8.GetBytes(str);
            data = EncryptData(data, key);
            return Convert.ToBase64String(data);
        }

        public void Dispose()
        {
            _aes.Dispose();
        }

        private byte[] EncryptData(byte[] data, string key)
        {
            SetKey(key);
            return Transform(data, _encryptorTransform);
        }
        private byte[] DecryptData(byte[] data, string key)
        {
            SetKey(key);
            return Transform(data, _decryptorTransform);
        }

        private byte[] Transform(byte[] buffer, ICryptoTransform transform)
        {
            var stream = new System.IO.MemoryStream();
            // Disposing the CryptoStream flushes the final block into the memory stream before
            // ToArray reads it.
            using (var cs = new CryptoStream(stream, transform, CryptoStreamMode.Write))
            {
                cs.Write(buffer, 0, buffer.Length);
            }
            return stream.ToArray();
        }

        private void SetKey(string key)
        {
            // Forces the key to 16 characters: "abc" gets 13 '%' appended, and a longer key is cut
            // to its first 16 characters.
            if (key.Length < 16)
            {
                var length = 16 - key.Length;
                for (var i = 0; i < length; i++)
                    key += "%";
            }
            else if (key.Length > 16)
            {
                key = key.Remove(16);
            }

            // Repeating the same key keeps the existing transforms.
            if (_key == key)
                return;

            _key = key;
            _aes.Key = Encoding.UTF8.GetBytes(key);
            // Old transforms were built from the previous key, so each is disposed before it is
            // replaced.
            _encryptorTransform?.Dispose();
            _encryptorTransform = _aes.CreateEncryptor();
            _decryptorTransform?.Dispose();
            _decryptorTransform = _aes.CreateDecryptor();
        }


    }
}
