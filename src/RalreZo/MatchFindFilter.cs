/*
 * Holds optional search criteria for finding matches: game id, name, a player count range and
 * whether full matches are wanted. Empty strings and the default -1 counts mean no criterion and
 * are left out of the request query. isFull is always sent and defaults to false.
 */
using UnityEngine;

namespace RalreZo
{
    public class MatchFindFilter
    {
        private string gameId;
        private string name;
        private int minPlayerCount;
        private int maxPlayerCount;
        private bool full;

        public MatchFindFilter()
        {
            gameId = string.Empty;
            name = string.Empty;
            // Use -1, not 0, to leave a bound unset, because 0 is sent as a real limit.
            minPlayerCount = -1;
            maxPlayerCount = -1;
            full = false;
        }

        public string GameId
        {
            get
            {
                return gameId;
            }

            set
            {
                gameId = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public int MinPlayerCount
        {
            get
            {
                return minPlayerCount;
            }

            set
            {
                minPlayerCount = value;
            }
        }

        public int MaxPlayerCount
        {
            get
            {
                return maxPlayerCount;
            }

            set
            {
                maxPlayerCount = value;
            }
        }

        public bool isFull
        {
            get
            {
                return full;
            }

            set
            {
                full = value;
            }
        }
    }
}
