// Stand-in for UnityEngine.Networking.Match (Unity engine, UNet matchmaking): the game imports the namespace and calls
// nothing in it; MatchInfo is the plain record of a joined match (address, port, network id).
namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public string address { get; set; }
        public int port { get; set; }
        public ulong networkId { get; set; }
    }
}
