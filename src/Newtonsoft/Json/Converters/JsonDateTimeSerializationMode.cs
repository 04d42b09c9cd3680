/*
 * How DateTime values are treated when converting: local, UTC, unspecified or round-trip kind.
 */
namespace Newtonsoft.Json.Converters
{
  public enum JsonDateTimeSerializationMode
  {
    Local,
    Utc,
    Unspecified,
    RoundtripKind,
  }
}
