/*
 * Chooses how placements load their ads. The EnumMember attributes fix each member's serialized
 * text to its own name, so data-contract serialization reads and writes these exact strings.
 */
using System.Runtime.Serialization;

namespace AlbeTix.Ads
{

    public enum PlacementLoadMode
    {
        [EnumMember(Value = "Individual")]
        Individual,
        [EnumMember(Value = "Concurrent")]
        Concurrent,
        [EnumMember(Value = "ConcurrentByCompany")]
        ConcurrentByCompany
    }
}
