// Stand-in for the Facebook SDK's result types (Facebook.Unity): one result class behind the interfaces callbacks get.
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }

    public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }

    public interface IGraphResult : IResult { Texture2D Texture { get; } }

    public interface IShareResult : IResult { }

    public interface IAppLinkResult : IResult { string Url { get; } }

    /// <summary>
    /// One class implements every result interface, so a result here can be cast to any of them;
    /// the SDK hands out a separate class per kind of result.
    /// </summary>
    internal class StandInResult : ILoginResult, IAccessTokenRefreshResult, IGraphResult, IShareResult, IAppLinkResult
    {
        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; } = new Dictionary<string, object>();
        public string RawResult { get; private set; } = "";
        public bool Cancelled { get; private set; }
        public AccessToken AccessToken { get; set; }
        public Texture2D Texture { get; set; }
        public string Url { get { object url; return ResultDictionary.TryGetValue("url", out url) ? url as string ?? "" : ""; } }

        public override string ToString() { return Error ?? (Cancelled ? "cancelled" : RawResult); }

        /// <summary>A result whose dictionary holds the JSON object, as the SDK's parser gives it (Dictionary, List, long, double, string, bool).</summary>
        public static StandInResult Success(string json)
        {
            var result = new StandInResult { RawResult = json ?? "" };
            if (!string.IsNullOrEmpty(json))
            {
                var parsed = ToPlain(JToken.Parse(json)) as IDictionary<string, object>;
                if (parsed != null) result.ResultDictionary = parsed;
            }
            return result;
        }

        public static StandInResult Failure(string error)
        {
            return new StandInResult { Error = error, RawResult = "{\"error\":\"" + error.Replace("\"", "'") + "\"}" };
        }

        public static StandInResult CancelledResult()
        {
            return new StandInResult { Cancelled = true, RawResult = "{\"cancelled\":true}" };
        }

        static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (var property in ((JObject)token).Properties()) dictionary[property.Name] = ToPlain(property.Value);
                    return dictionary;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (var item in (JArray)token) list.Add(ToPlain(item));
                    return list;
                case JTokenType.Integer: return token.Value<long>();
                case JTokenType.Float: return token.Value<double>();
                case JTokenType.Boolean: return token.Value<bool>();
                case JTokenType.Null: return null;
                default: return token.ToString();
            }
        }
    }
}
