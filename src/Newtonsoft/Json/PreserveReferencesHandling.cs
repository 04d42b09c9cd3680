/*
 * Flags for preserving object references; All combines Objects and Arrays into 3.
 */
namespace Newtonsoft.Json
{
  [System.Flags]
  public enum PreserveReferencesHandling
  {
    None = 0,
    Objects = 1,
    Arrays = 2,
    All = Arrays | Objects,
  }
}
