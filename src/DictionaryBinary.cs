/*
 * Converts dictionaries to UTF-8 JSON bytes with Json.NET and back; deserialization targets the
 * runtime type of the dictionary passed in and replaces the caller's reference with the result.
 */
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;

public class DictionaryBinary
{
    public static byte[] Serialize<TKey, TValue>(IDictionary<TKey, TValue> dictionary)
    {
        string json = JsonConvert.SerializeObject(dictionary);
        return Encoding.UTF8.GetBytes(json);
    }
 
    public static void Deserialize<TKey, TValue>(ref IDictionary<TKey, TValue> dictionary, byte[] data)
    {
        string json = Encoding.UTF8.GetString(data, 0, data.Length);
        if(dictionary != null && data != null)
        {
            var obj = JsonConvert.DeserializeObject(json, dictionary.GetType());
            // A null result or one of a different type leaves the caller's dictionary unchanged.
            if(obj != null && obj.GetType() == dictionary.GetType())
            {
                dictionary = (IDictionary<TKey, TValue>)obj;
            }
        }
    }
}
