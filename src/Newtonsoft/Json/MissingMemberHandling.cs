/*
 * Whether JSON members absent from the target type are ignored or raise an error.
 */
namespace Newtonsoft.Json
{
  public enum MissingMemberHandling
  {
    Ignore,
    Error,
  }
}
