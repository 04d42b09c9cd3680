/*
 * Non-generic collection wrapper exposing the collection it wraps.
 */
namespace Newtonsoft.Json.Utilities
{
  internal interface IWrappedCollection : System.Collections.IEnumerable, System.Collections.ICollection, System.Collections.IList
  {
    object UnderlyingCollection { get; }
  }
}
