/*
 * Sequence of JSON tokens whose indexer returns, for each token, the child tokens under the given
 * key.
 */
namespace Newtonsoft.Json.Linq
{
  public interface IJEnumerable<T> : System.Collections.Generic.IEnumerable<T>, System.Collections.IEnumerable where T : Newtonsoft.Json.Linq.JToken
  {
    Newtonsoft.Json.Linq.IJEnumerable<Newtonsoft.Json.Linq.JToken> this[object key] { get; }
  }
}
