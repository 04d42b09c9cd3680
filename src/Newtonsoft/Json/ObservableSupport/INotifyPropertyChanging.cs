/*
 * Exposes an event raised before a property value changes.
 */
namespace Newtonsoft.Json.ObservableSupport
{
  public interface INotifyPropertyChanging
  {
    event Newtonsoft.Json.ObservableSupport.PropertyChangingEventHandler PropertyChanging;
  }
}
