/*
 * Non-generic dictionary wrapper exposing the dictionary it wraps.
 */
namespace Newtonsoft.Json.Utilities
{
  internal interface IWrappedDictionary : System.Collections.IEnumerable, System.Collections.ICollection, System.Collections.IDictionary
  {
    object UnderlyingDictionary { get; }
  }
}
