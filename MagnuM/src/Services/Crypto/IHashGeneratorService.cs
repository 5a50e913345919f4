/*
 * Produces a hash string from an input string.
 */
namespace MagnuM.Services.Crypto
{
    public interface IHashGeneratorService
    {
        string MakeHash(string input);
    }
}
