using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

/// <summary>
/// JSON to and from plain objects: objects are Dictionary&lt;string, object&gt;, arrays
/// List&lt;object&gt;, numbers double, and strings, booleans and null as themselves. Parsing and
/// writing are done by System.Text.Json.
/// </summary>
public static class SelvoroJSON
{
	/// <summary>
	/// Null when the text is not JSON.
	/// </summary>
	public static object jsonDecode(string json)
	{
		try
		{
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				return ToObject(document.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object ToObject(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Dictionary<string, object> members = new Dictionary<string, object>();
				foreach (JsonProperty p in element.EnumerateObject())
				{
					members[p.Name] = ToObject(p.Value);
				}
				return members;
			case JsonValueKind.Array:
				List<object> items = new List<object>();
				foreach (JsonElement e in element.EnumerateArray())
				{
					items.Add(ToObject(e));
				}
				return items;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	public static string jsonEncode(object json)
	{
		return JsonSerializer.Serialize(json);
	}
}
