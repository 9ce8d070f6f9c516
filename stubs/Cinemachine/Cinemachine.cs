// Stand-in for Cinemachine's camera and Timeline types (Unity's Cinemachine package) that src/Cinemachine/Timeline names: brain, virtual camera base, shot clip and mixer; no camera blending.
using UnityEngine;
using UnityEngine.Playables;

namespace Cinemachine
{
    /// <summary>Sits on the Unity camera; the Cinemachine track binds to it.</summary>
    public class CinemachineBrain : MonoBehaviour { }

    /// <summary>Base of the virtual cameras.</summary>
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public string Name => name;
    }
}

namespace Cinemachine.Timeline
{
    /// <summary>A clip of the Cinemachine track: the virtual camera it shows.</summary>
    public sealed class CinemachineShot : PlayableAsset
    {
        public ExposedReference<CinemachineVirtualCameraBase> VirtualCamera;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Create(graph);
    }

    /// <summary>The behaviour of the track's mixer playable.</summary>
    public sealed class CinemachineMixer : PlayableBehaviour { }
}
