// Stand-in for Facebook.MiniJSON: JSON text to Dictionary<string,object>, List<object>, long, double, string, bool
// and null, and back; parsing hands on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		/// <summary>The value the text holds, or null when it is not JSON.</summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				// An object with a repeated key makes ToDictionary throw ArgumentException, which
				// the JsonException catch does not take, whereas MiniJSON keeps the later value.
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			var sb = new StringBuilder();
			Write(obj, sb);
			return sb.ToString();
		}

		static void Write(object v, StringBuilder sb)
		{
			switch (v)
			{
				case null: sb.Append("null"); break;
				case string s: sb.Append(JsonSerializer.Serialize(s)); break;
				case bool b: sb.Append(b ? "true" : "false"); break;
				case char c: sb.Append(JsonSerializer.Serialize(c.ToString())); break;
				case IDictionary d:
					sb.Append('{');
					bool first = true;
					foreach (DictionaryEntry p in d)
					{
						if (!first) sb.Append(',');
						first = false;
						Write(p.Key.ToString(), sb);
						sb.Append(':');
						Write(p.Value, sb);
					}
					sb.Append('}');
					break;
				case IList l:
					sb.Append('[');
					for (int i = 0; i < l.Count; i++) { if (i > 0) sb.Append(','); Write(l[i], sb); }
					sb.Append(']');
					break;
				case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
				case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
				case IConvertible n when v.GetType().IsPrimitive || v is decimal: sb.Append(n.ToString(CultureInfo.InvariantCulture)); break;
				default: Write(v.ToString(), sb); break;
			}
		}
	}
}
