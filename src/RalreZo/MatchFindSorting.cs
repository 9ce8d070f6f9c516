/*
 * Chooses how found matches are ordered by creation time and by player count, each ascending,
 * descending or None. SortingTypeToString gives the asc or desc query value, and the matchmaking
 * client leaves out any field set to None.
 */
using UnityEngine;

namespace RalreZo
{
    public class MatchFindSorting
    {
        public enum SortingType
        {
            None = 0,
            Ascendent = 1,
            Descendent = 2
        }

        private SortingType creationTimeMilliseconds;
        private SortingType playerCount;

        public MatchFindSorting()
        {
            creationTimeMilliseconds = SortingType.None;
            playerCount = SortingType.None;
        }

        public SortingType CreationTimeMilliseconds
        {
            get
            {
                return creationTimeMilliseconds;
            }

            set
            {
                creationTimeMilliseconds = value;
            }
        }

        public SortingType PlayerCount
        {
            get
            {
                return playerCount;
            }

            set
            {
                playerCount = value;
            }
        }

        /// <summary>
        /// None, or any value outside the enum, maps to an empty string, which
        /// HttpUrlBuilder.Parameter ignores.
        /// </summary>
        public static string SortingTypeToString(SortingType s)
        {
            switch(s)
            {
                case SortingType.Ascendent:
                    return "asc";
                case SortingType.Descendent:
                    return "desc";
                default:
                    return string.Empty;
            }
        }
    }
}
