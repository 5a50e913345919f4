/*
 * Serializes objects to JSON strings and deserializes them into a requested type.
 */
namespace MagnuM.Services.Json
{
    public interface IJsonService
    {
        string SerializeObject(object value);
        T DeserializeObject<T>(string value);
    }
}
