using System;
using System.Collections.Generic;

namespace RalreZo
{
    /// <summary>
    /// Request class for joining a match. Specifies constraints on which realms can be joined.
    /// </summary>
    public class MatchJoinRequest
    {   
        private string region;
        private string fleetAlias;
        private int maxPossibleResults;
        private MatchFindFilter filters;
        private MatchFindSorting sorting;
        private string gameSessionId;

        /// <summary>
        /// Strings start empty rather than null, and MaxPossibleResults starts at 0. Filters and
        /// Sorting start null, so readers must check them before use.
        /// </summary>
        public MatchJoinRequest()
        {
            this.region = string.Empty;
            this.fleetAlias = string.Empty;
            this.gameSessionId = string.Empty;
            this.maxPossibleResults = 0;
            this.filters = null;
            this.sorting = null;
        }

        public string Region
        {
            get
            {
                return region;
            }

            set
            {
                region = value;
            }
        }

        public string FleetAlias
        {
            get
            {
                return fleetAlias;
            }

            set
            {
                fleetAlias = value;
            }
        }

        public int MaxPossibleResults
        {
            get
            {
                return maxPossibleResults;
            }

            set
            {
                maxPossibleResults = value;
            }
        }

        public MatchFindFilter Filters
        {
            get
            {
                return filters;
            }

            set
            {
                filters = value;
            }
        }

        public MatchFindSorting Sorting
        {
            get
            {
                return sorting;
            }

            set
            {
                sorting = value;
            }
        }

        public string GameSessionId
        {
            get
            {
                return gameSessionId;
            }

            set
            {
                gameSessionId = value;
            }
        }
    }

    /// <summary>
    /// The result class records information about joining a realm, such 
    /// as connection info. Examine a MatchJoinResult to see whether it
    /// successfully joined an existing realm, and if so, where.
    /// </summary>
    public class MatchJoinResult
    {
        private bool success;
        private string ipAddress;
        private int port;
        private string error;

        /// <summary>
        /// Starts from the same state that Reset produces, so a new result and a reset result look
        /// the same.
        /// </summary>
        public MatchJoinResult()
        {
            this.Reset();
        }

        /// <summary>
        /// Indicates whether the operation succeeded.
        /// If it did not succeed, check the Error property for an error message.
        /// If it did succeed, then the other fields (IPAddress, Port, etc.) will be
        /// populated with additional information.
        /// </summary>
        public bool Success
        {
            get
            {
                return success;
            }

            set
            {
                success = value;
            }
        }

        /// <summary>
        /// The IP address the client should connect to for the match. This is
        /// a value only set if Success is true.
        /// </summary>
        public string IPAddress
        {
            get
            {
                return ipAddress;
            }

            set
            {
                ipAddress = value;
            }
        }

        /// <summary>
        /// The port the client should connect to for the match. This is a value
        /// only set if Success is true.
        /// </summary>
        public int Port
        {
            get
            {
                return port;
            }

            set
            {
                port = value;
            }
        }

        /// <summary>
        /// The description of an error that occurred, if there was an error.
        /// </summary>
        public string Error
        {
            get
            {
                return error;
            }

            set
            {
                error = value;
            }
        }

        /// <summary>
        /// Player session ID returned by the server. Used to identify this player's
        /// session in game.
        /// </summary>
        public string PlayerSessionId
        {
            get;
            set;
        }

        /// <summary>
        /// The player data returned with the player session.
        /// </summary>
        public string PlayerData
        {
            get;
            set;
        }

        /// <summary>
        /// Game session ID returned by the server. Useful for reconnecting to a game session.
        /// </summary>
        public string GameSessionId
        {
            get;
            set;
        }

        /// <summary>
        /// Fleet ID returned by the server. Useful for reconnecting to a game session.
        /// </summary>
        public string FleetId
        {
            get;
            set;
        }

        /// <summary>
        /// Resets this object to a pristine state.
        /// </summary>
        public void Reset()
        {
            this.error = string.Empty;
            this.ipAddress = string.Empty;
            this.PlayerSessionId = string.Empty;
            this.GameSessionId = string.Empty;
            this.FleetId = string.Empty;
            this.PlayerData = string.Empty;

            this.success = false;
            // -1 means no port was read. Parse can replace it with 0 when the "port" text is
            // present but doesn't parse.
            this.port = -1;
        }

        /// <summary>
        /// Fills the fields of this object with data from the server response, by parsing it.
        /// </summary>
        /// <param name="data">The string server response to parse.</param>
        public void Parse(string data)
        {
            // Decode the object -- it comes into us as a JSON object
            var jsonObject = KeyValueSerializer.Parse(data);
            // Reset runs after the decode. If KeyValueSerializer.Parse throws, the values from the previous
            // call stay in place.
            this.Reset();

            string temp;

            // "result" will be true or false
            if (jsonObject.TryGetValue("result", out temp))
            {
                // TryParse writes straight into the field. If "result" is missing, or isn't
                // "true"/"false" (case-insensitive), success stays false and the reply is treated
                // as failed.
                bool.TryParse(temp, out this.success);
            }

            // The format of the object changes based on the result --
            // successful requests have different fields than unsuccessful ones.
            if (this.success)
            {
                // Get player session object, which is a nested JSON
                if (jsonObject.TryGetValue("player_session", out temp))
                {
                    // If "player_session" is absent, Success stays true while IPAddress is empty
                    // and Port is -1. Callers should check the connection fields as well as
                    // Success.
                    var gameDataDecapsulated = KeyValueSerializer.Descapsulate(temp);

                    if (gameDataDecapsulated.TryGetValue("ip_address", out temp))
                    {
                        this.ipAddress = temp;
                    }

                    if (gameDataDecapsulated.TryGetValue("port", out temp))
                    {
                        // If parsing fails, TryParse writes 0 over the -1 set by Reset.
                        int.TryParse(temp, out this.port);
                    }

                    if (gameDataDecapsulated.TryGetValue("session_id", out temp))
                    {
                        this.PlayerSessionId = temp;
                    }

                    if (gameDataDecapsulated.TryGetValue("game_session_id", out temp))
                    {
                        this.GameSessionId = temp;
                    }

                    if (gameDataDecapsulated.TryGetValue("fleet_id", out temp))
                    {
                        this.FleetId = temp;
                    }

                    if (gameDataDecapsulated.TryGetValue("player_data", out temp))
                    {
                        this.PlayerData = temp;
                    }
                }
            }
            else if (jsonObject.TryGetValue("error", out temp))
            {
                this.error = temp;
            }
        }
    }

    /// <summary>
    /// Request class for creating a queue match. Specifies constraints on which realms can be created.
    /// </summary>
    public class QueueMatchCreateRequest : MatchCreationRequest
    {
        private string queueId;
        private string buildName;
        private Dictionary<string, string> customQueueFilters;

        public QueueMatchCreateRequest()
        {
            queueId = string.Empty;
            buildName = string.Empty;
            // Starts as an empty dictionary, so callers can add filters without creating one.
            customQueueFilters = new Dictionary<string, string>();
        }

        /// <summary>
        /// Optional: The queue ID to be used with this request.
        /// </summary>
        public string QueueId
        {
            get
            {
                return queueId;
            }

            set
            {
                queueId = value;
            }
        }

        /// <summary>
        /// Optional: The name of a game server binary to use instead of the default for the realm built with this queue match.
        /// </summary>
        public string BuildName
        {
            get
            {
                return buildName;
            }

            set
            {
                buildName = value;
            }
        }

        /// <summary>
        /// Optional: Any custom queue filters to be passed along with this request.
        /// </summary>
        public Dictionary<string, string> CustomQueueFilters
        {
            get
            {
                return customQueueFilters;
            }

            set
            {
                customQueueFilters = value;
            }
        }

        /// <summary>
        /// Sets the region and build to use for the queue filter.
        /// </summary>
        /// <param name="region">Region to use in the queue filter.</param>
        /// <param name="build">Build to use in the queue filter.</param>
        public void SetDefaultQueueFilter(string region, string build)
        {
            // Region is inherited from MatchCreationRequest. QueueId and CustomQueueFilters are
            // left untouched.
            this.Region = region;
            BuildName = build;
        }
    }

    /// <summary>
    /// Request class for joining a queue match. Specifies constraints on which realms can be joined.
    /// </summary>
    public class QueueMatchJoinRequest : MatchJoinRequest
    {
        private string queueId;
        private string buildName;
        private Dictionary<string, string> customQueueFilters;

        public QueueMatchJoinRequest()
        {
            queueId = string.Empty;
            buildName = string.Empty;
            // Starts as an empty dictionary, so callers can add filters without creating one.
            customQueueFilters = new Dictionary<string, string>();
        }

        /// <summary>
        /// Optional: The queue ID to be used with this request.
        /// </summary>
        public string QueueId
        {
            get
            {
                return queueId;
            }

            set
            {
                queueId = value;
            }
        }

        /// <summary>
        /// Optional: The name of a game server binary to use instead of the default for the realm built with this queue match.
        /// </summary>
        public string BuildName
        {
            get
            {
                return buildName;
            }

            set
            {
                buildName = value;
            }
        }

        /// <summary>
        /// Optional: Any custom queue filters to be passed along with this request.
        /// </summary>
        public Dictionary<string, string> CustomQueueFilters
        {
            get
            {
                return customQueueFilters;
            }

            set
            {
                customQueueFilters = value;
            }
        }

        /// <summary>
        /// Sets the region and build to use for the queue filter.
        /// </summary>
        /// <param name="region">Region to use in the queue filter.</param>
        /// <param name="build">Build to use in the queue filter.</param>
        public void SetDefaultQueueFilter(string region, string build)
        {
            // This writes MatchJoinRequest.Region, the same value the base request exposes.
            // QueueId and CustomQueueFilters are left untouched.
            this.Region = region;
            BuildName = build;
        }
    }

    /// <summary>
    /// A realm is a virtual room of sorts: an isolated server instance
    /// plus game clients that are gathered together to play.
    /// </summary>
    public class Realm
    {
        public Realm()
        {
            // Every field starts non-null, so a realm list entry with missing keys still gives
            // empty strings and an empty CustomData.
            this.RegionId = string.Empty;
            this.BuildName = string.Empty;
            this.CustomData = new Dictionary<string, string>();
        }

        /// <summary>
        /// Region the build is hosted in.
        /// </summary>
        public string RegionId
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the build.
        /// </summary>
        public string BuildName
        {
            get;
            set;
        }

        /// <summary>
        /// Dictionary of key value pairs representing custom data for this realm.
        /// </summary>
        public Dictionary<string, string> CustomData
        {
            get;
            set;
        }
    }

    /// <summary>
    /// A summary of regions and builds available for realms.
    /// </summary>
    public class RealmInformationResult
    {
        public RealmInformationResult()
        {
            // The three lists start empty and never null. Error is not set here, so it stays null
            // unless a failed reply carries "error".
            this.Realms = new List<Realm>();
            this.Regions = new List<string>();
            this.Builds = new List<string>();
        }

        /// <summary>
        /// The list of realms that are available for matchmaking.
        /// </summary>
        public List<Realm> Realms
        {
            get;
            set;
        }

        /// <summary>
        /// The list of regions that are available.
        /// </summary>
        public List<string> Regions
        {
            get;
            set;
        }
        
        /// <summary>
        /// The list of builds that are available.
        /// </summary>
        public List<string> Builds
        {
            get;
            set;
        }
        
        /// <summary>
        /// The error message returned by the call -- when there is an error
        /// it will be filled out in here.
        /// </summary>
        public string Error
        {
            get;
            set;
        }

        /// <summary>
        /// Converts the JSON result string from the server into the fields
        /// of this RealmInformationResult.
        /// </summary>
        /// <param name="data">The JSON-encoded string data to parse.</param>
        public void Parse(string data)
        {
            // Decode the object -- it comes into us as a JSON object
            var jsonObject = KeyValueSerializer.Parse(data);
            // Defaults to true, so a reply without "result" counts as a success. A "result" that
            // is present but unparsable makes TryParse write false, and the reply counts as a
            // failure.
            bool result = true;

            // Get the result value first, then acquire the data if required.
            // Note that we default to true here -- the server can override the result
            // to false if needed by sending "result":"false"
            string temp;
            if (jsonObject.TryGetValue("result", out temp))
            {
                bool.TryParse(temp, out result);
            }

            // Nothing is cleared first. Parsing a second reply into the same object appends its
            // realms again, and earlier regions and builds also count when checking for
            // duplicates.
            if (result)
            {
                // If we have a realm list subsection, load information about it
                if (jsonObject.TryGetValue("realm_list", out temp))
                {
                    var realmList = KeyValueSerializer.ParseArrayMap(temp);
                    foreach (var item in realmList)
                    {
                        // Keys missing from this entry leave the Realm's empty-string and
                        // empty-dictionary defaults in place.
                        Realm realm = new Realm();

                        if (item.TryGetValue("build_name", out temp))
                        {
                            realm.BuildName = temp;
                        }

                        if (item.TryGetValue("region", out temp))
                        {
                            realm.RegionId = temp;
                        }

                        if (item.TryGetValue("custom_data", out temp))
                        {
                            var customData = KeyValueSerializer.Descapsulate(temp);
                            foreach (KeyValuePair<string, string> customDataPair in customData)
                            {
                                // Indexer assignment, unlike Add, never throws on a repeated key;
                                // the later value wins.
                                realm.CustomData[customDataPair.Key] = customDataPair.Value;
                            }
                        }

                        // Realms are added even when an identical entry is already present. Only
                        // regions and builds are deduplicated.
                        Realms.Add(realm);
                    }
                }

                if (jsonObject.TryGetValue("region_list", out temp))
                {
                    // Contains compares strings ordinally and case-sensitively, so "us-east-1" and
                    // "US-EAST-1" are both kept. Each check scans the whole list.
                    var regionList = KeyValueSerializer.ParseArray(temp);
                    foreach (var item in regionList)
                    {
                        // Only add the region once
                        if (!this.Regions.Contains(item))
                        {
                            this.Regions.Add(item);
                        }
                    }
                }

                if (jsonObject.TryGetValue("build_list", out temp))
                {
                    // Builds are deduplicated with the same ordinal, case-sensitive comparison as
                    // regions.
                    var buildLists = KeyValueSerializer.ParseArray(temp);
                    foreach (var item in buildLists)
                    {
                        // Only add the build once
                        if (!this.Builds.Contains(item))
                        {
                            this.Builds.Add(item);
                        }
                    }
                }
            }
            else
            {
                // Error is filled only on the failure path. A successful reply leaves it null even
                // if it has an "error" key.
                if (jsonObject.TryGetValue("error", out temp))
                {
                    this.Error = temp;
                }
            }
        }
    }

    /// <summary>
    /// A list of valid regions for use in calls that need a region.
    /// </summary>
    public class Region
    {
        /// <summary>
        /// These are plain string constants rather than an enum, because the Region properties take
        /// any string. The list names known codes; it isn't enforced.
        /// </summary>
        public const string US_EAST_1 = "us-east-1";
        public const string US_EAST_2 = "us-east-2";
        public const string US_WEST_1 = "us-west-1";
        public const string US_WEST_2 = "us-west-2";
        public const string ASIA_PACIFIC_NORTHEAST_1 = "ap-northeast-1";
        public const string ASIA_PACIFIC_NORTHEAST_2 = "ap-northeast-2";
        public const string ASIA_PACIFIC_SOUTH_1 = "ap-south-1";
        public const string ASIA_PACIFIC_SOUTHEAST_1 = "ap-southeast-1";
        public const string ASIA_PACIFIC_SOUTHEAST_2 = "ap-southeast-2";
        public const string CANADA_CENTRAL_1 = "ca-central-1";
        public const string EU_CENTRAL_1 = "eu-central-1";
        public const string EU_WEST_1 = "eu-west-1";
        public const string EU_WEST_2 = "eu-west-2";
        public const string SOUTHAMERICA_EAST_1 = "sa-east-1";
    }
}
