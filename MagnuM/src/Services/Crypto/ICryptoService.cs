/*
 * Disposable string encryption and decryption with a key; decryption takes Base64 input.
 */
using System;

namespace MagnuM.Services.Crypto
{
    public interface ICryptoService : IDisposable
    {
        string EncryptString(string str, string key);
        string DecryptString(string base64, string key);
    }
}
