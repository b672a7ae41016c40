/*
 * Turns JSON reply text into nested PropertyBag objects for the service loaders. Parse disposes
 * the JsonDocument once done, so every value is first copied out as a string, a null or a list of
 * bags.
 */
using System.Collections.Generic;
using System.Text.Json;
using dorsato.ToolBox;

namespace iJsonPropertyBags
{
    /// <summary>
    /// Reads a JSON text into a property bag: an object becomes a bag, an array of objects a named
    /// list of child bags, any other value its text.
    /// </summary>
    public static class JsonPropertyBags
    {
        public static PropertyBag Parse(string json)
        {
            using (var document = JsonDocument.Parse(json))
            {
                return ToBag(document.RootElement);
            }
        }

        static PropertyBag ToBag(JsonElement element)
        {
            var bag = new PropertyBag();

            // EnumerateObject throws on anything but a JSON object. The root and every array item
            // must be objects, so an array of numbers fails.
            foreach (var property in element.EnumerateObject())
            {
                switch (property.Value.ValueKind)
                {
                    case JsonValueKind.Array:
                        var list = new List<PropertyBag>();
                        foreach (var item in property.Value.EnumerateArray())
                        {
                            list.Add(ToBag(item));
                        }
                        bag.Add(property.Name, list);
                        break;
                    case JsonValueKind.Null:
                        bag.Add(property.Name, null);
                        break;
                    case JsonValueKind.String:
                        bag.Add(property.Name, property.Value.GetString());
                        break;
                    default:
                        // Numbers, booleans and nested objects keep their raw JSON text. For
                        // example, 3 becomes "3" and true becomes "true"; PropertyBag.ConvertValue
                        // later turns these into the target property's type.
                        bag.Add(property.Name, property.Value.GetRawText());
                        break;
                }
            }
            return bag;
        }
    }
}

namespace iJsonPropertyBags.iNSObject
{
}
