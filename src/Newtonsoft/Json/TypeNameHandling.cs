/*
 * Flags for writing type names; All is Objects | Arrays (3) and excludes Auto (4).
 */
namespace Newtonsoft.Json
{
  [System.Flags]
  public enum TypeNameHandling
  {
    None = 0,
    Objects = 1,
    Arrays = 2,
    Auto = 4,
    All = Arrays | Objects,
  }
}
