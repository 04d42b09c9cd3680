/*
 * Whether a JSON property must be present and non-null; Default is implicitly 0.
 */
namespace Newtonsoft.Json
{
  public enum Required
  {
    Default,
    AllowNull = 1,
    Always = 2,
  }
}
