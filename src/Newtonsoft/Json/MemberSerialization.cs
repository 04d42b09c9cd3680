/*
 * Opt-out serializes members by default; opt-in serializes only marked ones.
 */
namespace Newtonsoft.Json
{
  public enum MemberSerialization
  {
    OptOut,
    OptIn,
  }
}
