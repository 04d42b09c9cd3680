/*
 * Maps a .NET type to the JsonContract describing how to serialize it.
 */
namespace Newtonsoft.Json.Serialization
{
  public interface IContractResolver
  {
    JsonContract ResolveContract(System.Type type);
  }
}
