/*
 * Exposes an event raised when a collection's contents change.
 */
namespace Newtonsoft.Json.ObservableSupport
{
  public interface INotifyCollectionChanged
  {
    event Newtonsoft.Json.ObservableSupport.NotifyCollectionChangedEventHandler CollectionChanged;
  }
}
