/*
 * Details of a collection change.
 */
namespace Newtonsoft.Json.ObservableSupport
{
  public class NotifyCollectionChangedEventArgs : System.EventArgs
  {
  }
}
