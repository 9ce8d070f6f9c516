/*
 * Carries the URL base, package name and timeout for the remote config request.
 */
namespace AlbeTix
{
    public class RemoteConfigInitParameters
    {
        public string baseURL;
        public string packageName;
        public int timeoutMillis;

        public RemoteConfigInitParameters() { }
    }
}
