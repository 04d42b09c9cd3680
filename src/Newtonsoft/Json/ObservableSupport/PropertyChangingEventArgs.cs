/*
 * Details of a pending property change.
 */
namespace Newtonsoft.Json.ObservableSupport
{
  public class PropertyChangingEventArgs : System.EventArgs
  {
  }
}
