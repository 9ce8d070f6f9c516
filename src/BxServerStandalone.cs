/*
 * Fetches remote configuration over HTTP and caches it in PlayerPrefs. Initialize starts a
 * coroutine that runs the blocking request on a worker thread and yields each frame until the
 * thread ends, then parses the '#'-separated response on the main thread. Entries are stored under
 * keys built from playerPrefFormat, which GetIntProperty and GetStringProperty rebuild to read
 * them back, falling back to the caller's default. The static flags are shared by all instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.Net;
using System.IO;
using System.Threading;
using System.Linq;

public class BxServerStandalone : MonoBehaviour
{
    /// <summary>
    /// Set before the thread starts and cleared by the worker when the request ends, so a second
    /// Initialize during a fetch starts a coroutine that ends at once.
    /// </summary>
    private static bool m_isFetching = false;
    private static bool m_requestFinished = false;
    private static System.Net.Security.RemoteCertificateValidationCallback awc;

    /// <summary>
    /// Filled with the parameter kind, then the entry key: a "setprop" entry "lives" is stored as
    /// rmcfg_setprop_lives.
    /// </summary>
    private static string playerPrefFormat = "rmcfg_{0}_{1}";
    private static string intProp = "setprop";
    private static string stringProp = "setstringprop";

    /// <summary>
    /// Response token whose following token is saved under the PlayerPrefs key ShouldConsentGDPR.
    /// </summary>
    private static string shouldConsentKey = "should_consent_gdpr";

    private static IEnumerator HttpWebRequestRoutine(string url)
    {
        if (!m_isFetching)
        {
            string response = string.Empty;
            m_isFetching = true;

            // We are going to launch reqeust on separated thread 
            // in order to not freeze Unity application during request
            Thread requestThreadInstance = new Thread(
                () => HttpWebRequest(url, out response)
            );
            // The lambda's out parameter writes into the captured local response, which is read
            // only after IsAlive turns false.
            requestThreadInstance.Start();

            // Now we wait until our request is done...
            while (requestThreadInstance.IsAlive)
                yield return null;

            // Parsing runs back on the main thread, where Unity's PlayerPrefs calls belong. An
            // empty response splits into one empty token, matches nothing and only sets
            // m_requestFinished.
            ParseHTTPResult(response);
        }
    }

    private static void HttpWebRequest(string url, out string response)
    {
        // Assigns a process-wide validator in ServicePointManager, which applies to every request
        // that goes through it, not only this one.
        ServicePointManager.ServerCertificateValidationCallback = (System.Net.Security.RemoteCertificateValidationCallback)MyRemoteCertificateValidationCallback;

        System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
        // Timeout is in milliseconds, so GetResponse waits up to 45 seconds.
        req.Timeout = 45000;

        try
        {
            System.Net.HttpWebResponse resp = (System.Net.HttpWebResponse)req.GetResponse();
            System.IO.Stream stream = resp.GetResponseStream();
            System.IO.StreamReader sr = new System.IO.StreamReader(stream);
            response = sr.ReadToEnd();
        }
        catch (System.Exception)
        {
            // Any failure, including a timeout or an error status, which GetResponse raises as an
            // exception, yields an empty response.
            response = string.Empty;
        }

        // Reached on both paths, since the catch does not rethrow.
        m_isFetching = false;
    }

    private static bool MyRemoteCertificateValidationCallback(System.Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {
        // Starts as accepted and turns false only when a rebuilt chain fails.
        bool isOk = true;
        // A certificate for another host or no certificate at all is never accepted.
        if ((sslPolicyErrors & (System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch | System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable)) != System.Net.Security.SslPolicyErrors.None)
        {
            return false;
        }
        // If there are errors in the certificate chain, look at each error to determine the cause.
        if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.None)
        {
            // Each chain status other than RevocationStatusUnknown triggers a rebuild with online
            // revocation checks over the whole chain and a one-minute retrieval timeout; if every
            // status is RevocationStatusUnknown, isOk stays true.
            for (int i = 0; i < chain.ChainStatus.Length; i++)
            {
                if (chain.ChainStatus[i].Status != System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.RevocationStatusUnknown)
                {
                    chain.ChainPolicy.RevocationFlag = System.Security.Cryptography.X509Certificates.X509RevocationFlag.EntireChain;
                    chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.Online;
                    chain.ChainPolicy.UrlRetrievalTimeout = new System.TimeSpan(0, 1, 0);
                    chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.NoFlag;

                    // The cast requires an X509Certificate2; Build returns false when the chain
                    // does not validate under the policy just set.
                    bool chainIsValid = chain.Build((System.Security.Cryptography.X509Certificates.X509Certificate2)certificate);
                    if (!chainIsValid)
                    {
                        isOk = false;
                    }
                }
            }
        }
        return isOk;
    }

    private static void ParseHTTPResult(string result)
    {
        // Split the response string into tokens
        string[] commands = result.Split('#');
        // Tokens that open a typed entry; each is followed by an entry key and a value.
        string[] paramsKeys = new string[] { stringProp, intProp };
        // Checking each token in command
        for (int i = 0; i < commands.Length; ++i)
        {
            if (commands[i] == shouldConsentKey)
            {
                i++;
                PlayerPrefs.SetString("ShouldConsentGDPR", commands[i]);
                continue;
            }

            if (paramsKeys.Contains(commands[i]))
            {
                string paramKey = commands[i++];
                // Consumes three tokens: for "setprop#lives#3", paramKey is setprop, entryKey is
                // lives and value is 3, and the loop's ++i then moves past the value.
                string entryKey = commands[i++];
                string value = commands[i];

                PlayerPrefs.SetString(string.Format(playerPrefFormat, paramKey, entryKey), value);
            }
        }

        // Set even when no entry matched, as with an empty response.
        m_requestFinished = true;
    }

    public void Initialize()
    {
        // Starts the fetch coroutine on this component, so stopping or destroying it stops the
        // wait.
        StartCoroutine(HttpWebRequestRoutine("http://203.0.113.10/web_services/RequestInfo.aspx?package=com.example.game&check_gdpr=Y&force_update_country=Y"));
    }

    public int GetIntProperty(string key, int defaultValue)
    {
        int outValue;
        // Ints are stored as strings; the default is passed as text, so a missing key parses back
        // to defaultValue, and a stored "abc" fails TryParse and also falls back to it.
        string strValue = PlayerPrefs.GetString(string.Format(playerPrefFormat, intProp, key), defaultValue.ToString());
        if (!int.TryParse(strValue, out outValue))
            outValue = defaultValue;

        return outValue;
    }

    public string GetStringProperty(string key, string defaultValue)
    {
        // Returns defaultValue when no fetch has written this key.
        return PlayerPrefs.GetString(string.Format(playerPrefFormat, stringProp, key), defaultValue);
    }
}
