/*
 * Reports whether a JSON reader or token has line number and position info.
 */
namespace Newtonsoft.Json
{
  public interface IJsonLineInfo
  {
    bool HasLineInfo();
    int LineNumber { get; }
    int LinePosition { get; }
  }
}
