/*
 * Json.NET choice of reusing existing objects or replacing them when deserializing.
 */
namespace Newtonsoft.Json
{
  public enum ObjectCreationHandling
  {
    Auto,
    Reuse,
    Replace,
  }
}
