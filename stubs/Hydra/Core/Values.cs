// Stand-in for the game-server SDK (AgoraGames.Hydra): conversion of profile trees between JSON and
// the CLR values the game expects (Dictionary<object,object> maps; bool, Int64, UInt64, double,
// string leaves). A double always goes out with a decimal point so that it comes back a double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace AgoraGames.Hydra.Core
{
	internal static class Values
	{
		public static JsonNode ToJson(object value)
		{
			switch (value)
			{
			case null: return null;
			case JsonNode node: return node.DeepClone();
			case bool b: return JsonValue.Create(b);
			case string s: return JsonValue.Create(s);
			case ulong ul: return JsonValue.Create(ul);
			case sbyte or byte or short or ushort or int or uint or long: return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			case float or double or decimal:
				{
					double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
					if (double.IsNaN(d) || double.IsInfinity(d))
						d = 0;
					string text = d.ToString("R", CultureInfo.InvariantCulture);
					if (text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0)
						text += ".0";
					return JsonNode.Parse(text);
				}
			case Enum e: return JsonValue.Create(e.ToString());
			case IDictionary map:
				{
					JsonObject obj = new JsonObject();
					foreach (DictionaryEntry entry in map)
						obj[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ToJson(entry.Value);
					return obj;
				}
			case IEnumerable list:
				{
					JsonArray array = new JsonArray();
					foreach (object item in list)
						array.Add(ToJson(item));
					return array;
				}
			}
			return JsonValue.Create(Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		public static object FromJson(JsonNode node)
		{
			switch (node)
			{
			case null: return null;
			case JsonObject obj:
				{
					Dictionary<object, object> map = new Dictionary<object, object>();
					foreach (KeyValuePair<string, JsonNode> pair in obj)
						map[pair.Key] = FromJson(pair.Value);
					return map;
				}
			case JsonArray array:
				{
					List<object> list = new List<object>();
					foreach (JsonNode item in array)
						list.Add(FromJson(item));
					return list;
				}
			}

			JsonValue value = (JsonValue)node;
			switch (value.GetValueKind())
			{
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			case JsonValueKind.String: return value.GetValue<string>();
			case JsonValueKind.Number:
				{
					string text = value.ToJsonString();
					long l;
					ulong ul;
					if (text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0)
					{
						if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
							return l;
						if (ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out ul))
							return ul;
					}
					return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
				}
			}
			return null;
		}

		public static Dictionary<object, object> Map(JsonNode node)
		{
			return FromJson(node) as Dictionary<object, object> ?? new Dictionary<object, object>();
		}
	}
}
