/*
 * Reads and writes a flat text format of comma-separated key=value pairs, where a value wrapped in
 * square brackets may hold commas, equals signs and nested brackets. Parse and ParseArray scan
 * character by character with a bracket depth counter and treat separators as structure only at
 * depth zero; ParseArrayMap combines the two. The Serialize methods build the same shapes without
 * escaping, so values holding any of [ ] , = should pass through Encode before serializing and
 * through Decode after parsing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace RalreZo
{
    public class KeyValueSerializer
    {
        public KeyValueSerializer()
        {
            
        }

        /// <summary>
        /// Example: "a=1,b=[x=2,y=3]" gives a="1" and b="x=2,y=3", because the outer brackets are
        /// dropped and the inner separators kept. A top-level = stores the text so far as a key
        /// with an empty value, so "a=" yields a="". A trailing segment with no =, such as the b in
        /// "a=1,b", is dropped. Empty input gives an empty dictionary, and null throws.
        /// </summary>
        public static Dictionary<string, string> Parse(string data)
        {
            Dictionary<string, string> parsedValues = new Dictionary<string, string>();

            string value = string.Empty, key = string.Empty;
            int blockOpen = 0;

            for (int i = 0; i < data.Length; i++)
            {
                if (data[i].Equals('='))
                {
                    if (blockOpen == 0)
                    {
                        parsedValues[value] = string.Empty;
                        key = value;
                        value = string.Empty;
                    }
                    else
                    {
                        value += data[i];
                    }
                }
                else if (data[i].Equals(','))
                {
                    if (blockOpen == 0)
                    {
                        if (!string.IsNullOrEmpty(key))
                        {
                            parsedValues[key] = value;
                        }

                        key = string.Empty;
                        value = string.Empty;
                    }
                    else
                    {
                        value += data[i];
                    }
                }
                else if (data[i].Equals('['))
                {
                    blockOpen++;

                    if (blockOpen > 1)
                    {
                        value += data[i];
                    }
                }
                else if (data[i].Equals(']'))
                {
                    blockOpen--;

                    if (blockOpen == 0)
                    {
                        parsedValues[key] = value;
                        value = string.Empty;
                        key = string.Empty;
                    }
                    else
                    {
                        value += data[i];
                    }
                }
                else
                {
                    value += data[i];

                    // Manually add the closing pair if it's the end of the data and doesn't contains [] in the block
                    if (i == (data.Length - 1) && !string.IsNullOrEmpty(key))
                    {
                        parsedValues[key] = value;
                    }
                }
            }

            return parsedValues;
        }

        /// <summary>
        /// Collects the text inside each top-level bracket pair as one item, skipping the commas
        /// between items and keeping inner brackets. For example, "[a=1],[b=[c]]" gives "a=1" and
        /// "b=[c]". Text outside brackets is joined to the next item, and text after the last
        /// closing bracket is discarded.
        /// </summary>
        public static List<string> ParseArray(string data)
        {
            List<string> values = new List<string>();
            string parsedData = string.Empty;
            int blockIndex = 0;

            for (int i = 0; i < data.Length; i++)
            {
                if(data[i].Equals(','))
                {
                    if(blockIndex != 0)
                    {
                        parsedData += data[i];
                    }
                }
                else if(data[i].Equals('['))
                {
                    blockIndex++;

                    if (blockIndex > 1)
                    {
                        parsedData += data[i];
                    }
                }
                else if (data[i].Equals(']'))
                {
                    blockIndex--;

                    if (blockIndex != 0)
                    {
                        parsedData += data[i];
                    }
                    else
                    {
                        values.Add(parsedData);
                        parsedData = string.Empty;
                    }
                }
                else
                {
                    parsedData += data[i];
                }
            }

            return values;
        }

        public static List<Dictionary<string, string>> ParseArrayMap(string data)
        {
            List<string> encodedStrings = ParseArray(data);
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();

            for(int i = 0; i < encodedStrings.Count; i++)
            {
                list.Add(Parse(encodedStrings[i]));
            }

            return list;
        }

        /// <summary>
        /// Joins the pairs with commas in the dictionary's enumeration order and writes keys and
        /// values exactly as given.
        /// </summary>
        public static string Serialize(Dictionary<string, string> values)
        {
            List<string> fields = new List<string>();

            foreach (KeyValuePair<string, string> keyValuePair in values)
            {
                fields.Add(SerializeKeyValue(keyValuePair.Key, keyValuePair.Value));
            }

            return string.Join(",", fields.ToArray());
        }

        public static string SerializeKeyValue(string key, string value)
        {
            return string.Format("{0}={1}", key, value);
        }

        /// <summary>
        /// Wraps each element in brackets in place, which changes the caller's list, then wraps the
        /// joined list once more, so ["a","b"] becomes "[[a],[b]]".
        /// </summary>
        public static string SerializeArray(List<string> values)
        {
            for (int i = 0; i < values.Count; i++)
            {
                values[i] = string.Format("[{0}]", values[i]);
            }

            return string.Format("[{0}]", string.Join(",", values.ToArray()));
        }

        public static string SerializeArrayMap(List<Dictionary<string, string>> map)
        {
            List<string> serializedMap = new List<string>();

            foreach(Dictionary<string,string> values in map)
            {
                serializedMap.Add(Serialize(values));
            }

            return SerializeArray(serializedMap);
        }

        public static string Encapsulate(Dictionary<string, string> values)
        {
            return string.Format("[{0}]", Serialize(values));
        }

        public static string Encapsulate(string value)
        {
            return string.Format("[{0}]", value);
        }

        /// <summary>
        /// Strips the first and last characters without checking that they are brackets, so
        /// "[port=7777]" yields port="7777". Strings of length 0 or 1 give an empty dictionary.
        /// </summary>
        public static Dictionary<string, string> Descapsulate(string data)
        {
            if (data.Length > 1)
            {
                return Parse(data.Substring(1, data.Length - 2));
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Replaces each of the four structural characters with a fixed token so that a value
        /// survives Parse. Decode reverses the same four replacements.
        /// </summary>
        public static string Encode(string data)
        {
            return data.Replace("[", "%091").Replace("]", "%093").Replace(",", "%044").Replace("=", "%061");
        }

        public static string Decode(string data)
        {
            return data.Replace("%091", "[").Replace("%093", "]").Replace("%044", ",").Replace("%061", "=");
        }
    }
}
