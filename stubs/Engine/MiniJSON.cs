// Stand-in of the MiniJSON plug-in (not the plug-in): the same calls, handed on to Newtonsoft.Json.
// Objects come back as Dictionary<string, object>, arrays as List<object>, whole numbers as long,
// other numbers as double; text that is no JSON gives null.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class MiniJSON
{
    public static object Deserialize(string json)
    {
        if (json == null) return null;
        try
        {
            var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return ToPlain(JToken.ReadFrom(reader));
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static string Serialize(object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }

    static object ToPlain(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
            case JTokenType.Array:
                return token.Select(ToPlain).ToList();
            case JTokenType.Integer:
                return token.Value<long>();
            case JTokenType.Float:
                return token.Value<double>();
            case JTokenType.Null:
                return null;
            default:
                return ((JValue)token).Value;
        }
    }
}
