/*
 * Flags for default-valued members; IgnoreAndPopulate is Ignore | Populate, value 3.
 */
namespace Newtonsoft.Json
{
  [System.Flags]
  public enum DefaultValueHandling
  {
    Include = 0,
    Ignore = 1,
    Populate = 2,
    IgnoreAndPopulate = Populate | Ignore,
  }
}
