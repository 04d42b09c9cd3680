/*
 * Whether JSON output is written compact or indented.
 */
namespace Newtonsoft.Json
{  
  public enum Formatting
  {
    None,
    Indented
  }
}
