/*
 * Collects a base URL and query parameters, then joins them into one escaped absolute URL.
 * Parameter skips null or empty values and overwrites any earlier value under the same key. Build
 * escapes values but not keys.
 */
using System;
using System.Collections.Generic;

namespace RalreZo
{
    public class HttpUrlBuilder
    {
        private string url;
        private Dictionary<string, string> parameters;

        public HttpUrlBuilder()
        {
            url = string.Empty;
            parameters = new Dictionary<string, string>();
        }

        public HttpUrlBuilder(string url) : this()
        {
            this.url = url;
        }

        public HttpUrlBuilder(string url, Dictionary<string, string> parameters) : this(url)
        {
            // The caller's dictionary is stored as is, so later Parameter calls write into it.
            this.parameters = parameters;
        }

        public HttpUrlBuilder Url(string url)
        {
            this.url = url;

            return this;
        }

        public HttpUrlBuilder Parameter(string key, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                parameters[key] = value;
            }

            return this;
        }

        public string Build()
        {
            string urlBuilder = url;

            if (parameters.Count > 0)
            {
                List<string> parameterList = new List<string>();

                foreach (KeyValuePair<string, string> pair in parameters)
                {
                    parameterList.Add(string.Format("{0}={1}", pair.Key, Uri.EscapeDataString(pair.Value ?? string.Empty)));
                }

                urlBuilder = string.Format("{0}?{1}", url, string.Join("&", parameterList.ToArray()));
            }

            // Uri throws for a relative or empty URL. A base URL B with region set to eu west
            // gives B?region=eu%20west.
            var uri = new Uri(urlBuilder);

            return uri.AbsoluteUri;
        }
    }
}
