// Stand-in for the MiniJSON helper, written from the game's calls: decodes to Hashtable/ArrayList/string/double/bool and encodes back, through System.Text.Json.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class MiniJSON
{
    // null when the text is not JSON
    public static object jsonDecode(string json)
    {
        if (json == null) return null;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                return Read(doc.RootElement);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Read(p.Value);
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item));
                return list;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }

    public static string jsonEncode(object json)
    {
        MemoryStream ms = new MemoryStream();
        using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            Write(w, json);
        return Encoding.UTF8.GetString(ms.ToArray());
    }

    static void Write(Utf8JsonWriter w, object v)
    {
        switch (v)
        {
            case null: w.WriteNullValue(); break;
            case string s: w.WriteStringValue(s); break;
            case bool b: w.WriteBooleanValue(b); break;
            case IDictionary dict:
                w.WriteStartObject();
                foreach (DictionaryEntry item in dict)
                {
                    w.WritePropertyName(item.Key.ToString());
                    Write(w, item.Value);
                }
                w.WriteEndObject();
                break;
            case IList list:
                w.WriteStartArray();
                foreach (object item in list) Write(w, item);
                w.WriteEndArray();
                break;
            case double d: w.WriteNumberValue(d); break;
            // Only byte and int are written as numbers here; a float or long falls to the default
            // case and is written as a string, unlike MiniJSON, which writes any primitive numeric
            // value as a number.
            case byte or int: w.WriteNumberValue(Convert.ToInt32(v)); break;
            default: w.WriteStringValue(v.ToString()); break;
        }
    }
}
