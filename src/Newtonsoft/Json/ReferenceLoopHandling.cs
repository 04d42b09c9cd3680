/*
 * How serialization treats a reference loop: error, ignore or serialize it.
 */
namespace Newtonsoft.Json
{
  public enum ReferenceLoopHandling
  {
    Error,
    Ignore,
    Serialize,
  }
}
