/*
 * Attribute shape exposing the metadata class type tied to a type.
 */
namespace Newtonsoft.Json.Serialization
{
  internal interface IMetadataTypeAttribute
  {
    System.Type MetadataClassType { get; }
  }
}
