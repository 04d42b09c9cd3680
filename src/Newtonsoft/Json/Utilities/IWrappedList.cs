/*
 * Non-generic list wrapper exposing the underlying list it wraps.
 */
namespace Newtonsoft.Json.Utilities
{
  internal interface IWrappedList : System.Collections.IEnumerable, System.Collections.ICollection, System.Collections.IList
  {
    object UnderlyingList { get; }
  }
}
