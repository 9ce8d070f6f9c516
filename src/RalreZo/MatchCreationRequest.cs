/*
 * Holds the settings for creating a match: creator, name, capacity, fleet alias and region, with
 * strings starting empty and capacity at zero. When the matchmaking client turns these into query
 * parameters, empty strings are dropped but capacity is always written, so a default request still
 * sends capacity=0.
 */
using UnityEngine;

namespace RalreZo
{
    public class MatchCreationRequest
    {
        private string creator;
        private int capacity;
        private string name;

        private string fleetAlias;
        private string region;

        public MatchCreationRequest()
        {
            creator = string.Empty;
            name = string.Empty;
            fleetAlias = string.Empty;
            region = string.Empty;
            capacity = 0;
        }

        public string Creator
        {
            get
            {
                return creator;
            }

            set
            {
                creator = value;
            }
        }

        public int Capacity
        {
            get
            {
                return capacity;
            }

            set
            {
                capacity = value;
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

        /// <summary>
        /// Sets creator, name and capacity in one call and returns this same instance so calls can
        /// be chained.
        /// </summary>
        public MatchCreationRequest SetupMatchInfo(string creatorName, string gameName, int capacity)
        {
            Creator = creatorName;
            Name = gameName;
            Capacity = capacity;

            return this;
        }
    }
}
