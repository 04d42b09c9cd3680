/*
 * XML node that the declaration and element nodes extend.
 */
namespace Newtonsoft.Json.Converters
{
  internal interface IXmlNode
  {
  }
}
