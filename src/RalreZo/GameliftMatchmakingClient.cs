/*
 * Requests a match from an HTTP endpoint, joining an existing one or creating one, and reports the
 * parsed result through a callback. JoinOrCreateMatchQueue flattens the join and creation requests
 * into query parameters with the FillHttpQuery overloads, which all write into one HttpUrlBuilder.
 * It then starts a coroutine that runs the blocking web request on a worker thread and checks it
 * once per frame. When the thread ends, the coroutine passes the body and status to a lambda that
 * fills a MatchJoinResult and invokes the caller's callback.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Net.Security;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace RalreZo
{
    public class GameliftMatchmakingClient : MonoBehaviour
    {
        /// <summary>
        /// Each URL must be absolute, because HttpUrlBuilder.Build parses the final string with
        /// Uri, which throws on relative or empty input.
        /// </summary>
        [SerializeField] private string joinMatchUrl;
        [SerializeField] private string joinMatchQueueUrl;
        [SerializeField] private string joinOrCreateMatchUrl;
        [SerializeField] private string joinOrCreateMatchQueueUrl;
        [SerializeField] private string createMatchUrl;
        [SerializeField] private string createMatchQueueUrl;
        [SerializeField] private string realmListInfoUrl;

        public string JoinMatchUrl
        {
            get
            {
                return joinMatchUrl;
            }

            set
            {
                joinMatchUrl = value;
            }
        }

        public string JoinMatchQueueUrl
        {
            get
            {
                return joinMatchQueueUrl;
            }

            set
            {
                joinMatchQueueUrl = value;
            }
        }

        public string JoinOrCreateMatchUrl
        {
            get
            {
                return joinOrCreateMatchUrl;
            }

            set
            {
                joinOrCreateMatchUrl = value;
            }
        }

        public string JoinOrCreateMatchQueueUrl
        {
            get
            {
                return joinOrCreateMatchQueueUrl;
            }

            set
            {
                joinOrCreateMatchQueueUrl = value;
            }
        }

        public string CreateMatchUrl
        {
            get
            {
                return createMatchUrl;
            }

            set
            {
                createMatchUrl = value;
            }
        }

        public string CreateMatchQueueUrl
        {
            get
            {
                return createMatchQueueUrl;
            }

            set
            {
                createMatchQueueUrl = value;
            }
        }

        public string RealmListInfoUrl
        {
            get
            {
                return realmListInfoUrl;
            }

            set
            {
                realmListInfoUrl = value;
            }
        }

        public void JoinOrCreateMatchQueue(QueueMatchJoinRequest join, MatchCreationRequest creation, Action<MatchJoinResult> callback)
        {
            MatchJoinResult result = new MatchJoinResult();

            // This catch sees only exceptions raised while building the URL or starting the
            // coroutine, such as a bad base URL, and reports them as Error "UnknownError". A
            // failed web request instead reaches the lambda, with the exception message as its
            // status.
            try
            {
                HttpUrlBuilder builder = new HttpUrlBuilder().Url(joinOrCreateMatchQueueUrl);

                // Join fields are written first, so where both requests set fleet_alias or region
                // the creation value wins unless it is empty, since Parameter skips empty values.
                // For example, join region eu with creation region us sends region=us, while an
                // empty creation region keeps eu.
                FillHttpQuery(builder, join);
                // The overload is picked at compile time from the declared type
                // MatchCreationRequest, so the queue-specific creation overload is not reached
                // through this call.
                FillHttpQuery(builder, creation);

                StartCoroutine(HttpRequest(builder.Build(), (data, status) =>
                {
                    if (status == "OK") result.Parse(data);
                    else result.Error = status;
                    callback(result);
                }));
            }
            catch
            {
                result.Error = "UnknownError";
                callback(result);
            }
        }

        /// <summary>
        /// Writes the shared join fields through the MatchJoinRequest overload, then queue_name,
        /// build_name and one cqf_-prefixed parameter per custom filter, so key mode with value
        /// ranked becomes cqf_mode=ranked. Filters and sorting are written again here, and a
        /// repeated key keeps its last non-empty value.
        /// </summary>
        private HttpUrlBuilder FillHttpQuery(HttpUrlBuilder url, QueueMatchJoinRequest request)
        {
            url = FillHttpQuery(url, (MatchJoinRequest)request);

            if (request != null)
            {
                url.Parameter("queue_name", request.QueueId).Parameter("build_name", request.BuildName);

                foreach (KeyValuePair<string, string> pair in request.CustomQueueFilters)
                {
                    url.Parameter(string.Format("cqf_{0}", pair.Key), pair.Value);
                }

                FillHttpQuery(url, request.Filters);
                FillHttpQuery(url, request.Sorting);
            }

            return url;
        }

        private HttpUrlBuilder FillHttpQuery(HttpUrlBuilder url, MatchJoinRequest request)
        {
            if (request != null)
            {
                url.Parameter("fleet_alias", request.FleetAlias).Parameter("region", request.Region);

                // Zero counts as no limit, so max_results is omitted.
                if (request.MaxPossibleResults != 0)
                {
                    url.Parameter("max_results", request.MaxPossibleResults.ToString());
                }

                FillHttpQuery(url, request.Filters);
                FillHttpQuery(url, request.Sorting);
            }

            return url;
        }

        private HttpUrlBuilder FillHttpQuery(HttpUrlBuilder url, QueueMatchCreateRequest request)
        {
            url = FillHttpQuery(url, (MatchCreationRequest)request);

            if (request != null)
            {
                url.Parameter("queue_name", request.QueueId).Parameter("build_name", request.BuildName);

                foreach (KeyValuePair<string, string> pair in request.CustomQueueFilters)
                {
                    url.Parameter(string.Format("cqf_{0}", pair.Key), pair.Value);
                }
            }

            return url;
        }

        private HttpUrlBuilder FillHttpQuery(HttpUrlBuilder url, MatchCreationRequest request)
        {
            if (request != null)
            {
                url.Parameter("fleet_alias", request.FleetAlias).Parameter("creator", request.Creator).Parameter("capacity", request.Capacity.ToString()).Parameter("name", request.Name).Parameter("region", request.Region);
            }

            return url;
        }

        private HttpUrlBuilder FillHttpQuery(HttpUrlBuilder url, MatchFindFilter filters)
        {
            if (filters != null)
            {
                // An empty game id or name is dropped, but is_full is always sent, as true or
                // false, because a bool never formats to an empty string.
                url.Parameter("game_id", filters.GameId).Parameter("game_name", filters.Name).Parameter("is_full", filters.isFull.ToString().ToLower());

                // -1 is the unset default, so a bound of 0 is still sent.
                if (filters.MinPlayerCount != -1)
                {
                    url.Parameter("min_player_count", filters.MinPlayerCount.ToString());
                }

                if (filters.MaxPlayerCount != -1)
                {
                    url.Parameter("max_player_count", filters.MaxPlayerCount.ToString());
                }
            }

            return url;
        }

        private HttpUrlBuilder FillHttpQuery(HttpUrlBuilder url, MatchFindSorting sorting)
        {
            if (sorting != null)
            {
                if (sorting.CreationTimeMilliseconds != MatchFindSorting.SortingType.None)
                {
                    url.Parameter("sort_by_creation_millis", MatchFindSorting.SortingTypeToString(sorting.CreationTimeMilliseconds));
                }

                if (sorting.PlayerCount != MatchFindSorting.SortingType.None)
                {
                    url.Parameter("sort_by_player_count", MatchFindSorting.SortingTypeToString(sorting.PlayerCount));
                }
            }

            return url;
        }

        /// <summary>
        /// The worker thread keeps the frame loop running during the request, which may last up to
        /// its 45 s timeout. response and status are captured locals that the worker fills through
        /// its out parameters. They are read only after IsAlive turns false, and the callback runs
        /// on the thread that drives coroutines.
        /// </summary>
        private IEnumerator HttpRequest(string url, Action<string, string> callback)
        {
            string response = string.Empty;
            string status = "Not Started";
            bool finished = false;

            Thread thread = new Thread(() => { HttpWebRequest(url, out response, out status, out finished); });

            thread.Start();

            while (thread.IsAlive)
            {
                yield return null;
            }

            callback(response, status);
        }

        /// <summary>
        /// The certificate callback is assigned to the static ServicePointManager before every
        /// request, so it governs every request that goes through it. On success the whole body
        /// goes into response and status is "OK". Any exception, including a timeout, leaves
        /// response empty and puts the exception message in status.
        /// </summary>
        private void HttpWebRequest(string url, out string response, out string status, out bool finished)
        {
            ServicePointManager.ServerCertificateValidationCallback = MyRemoteCertificateValidationCallback;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 45000;

            try
            {
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)request.GetResponse())
                using (Stream stream = httpWebResponse.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream))
                {
                    response = reader.ReadToEnd();
                }
                status = "OK";
            }
            catch (Exception e)
            {
                response = string.Empty;
                status = e.Message;
            }

            finished = true;
        }

        /// <summary>
        /// Returns false at once on a host name mismatch or a missing certificate. For other policy
        /// errors it visits each chain status entry that is not RevocationStatusUnknown and
        /// rebuilds the chain with online revocation checks over the whole chain, a one-minute
        /// retrieval timeout and unknown revocation states ignored; any failed rebuild makes the
        /// result false. With no errors, or only RevocationStatusUnknown entries, it returns true.
        /// </summary>
        public bool MyRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            bool isOk = true;
            if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != SslPolicyErrors.None)
            {
                return false;
            }
            // If there are errors in the certificate chain, look at each error to determine the cause.
            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                for (int i = 0; i < chain.ChainStatus.Length; i++)
                {
                    if (chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown)
                    {
                        chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                        chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                        chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                        chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreEndRevocationUnknown | X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown | X509VerificationFlags.IgnoreCtlSignerRevocationUnknown | X509VerificationFlags.IgnoreRootRevocationUnknown;
                        bool chainIsValid = chain.Build((X509Certificate2)certificate);
                        if (!chainIsValid)
                        {
                            isOk = false;
                        }
                    }
                }
            }

            return isOk;
        }
    }
}
