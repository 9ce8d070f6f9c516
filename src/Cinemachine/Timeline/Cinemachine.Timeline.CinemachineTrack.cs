/*
 * Defines a Timeline track that holds CinemachineShot clips and binds to a CinemachineBrain. When
 * the graph builds the track's mixer, each clip is relabelled with the name of the virtual camera
 * its shot resolves to, and a CinemachineMixer playable with the requested number of inputs is
 * returned.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Cinemachine.Timeline
{
    [TrackColor(0.53f, 0.0f, 0.08f)]
    [TrackClipType(typeof(CinemachineShot))]
    [TrackBindingType(typeof(CinemachineBrain))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    [Serializable]
    public class CinemachineTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            foreach (TimelineClip clip in GetClips())
            {
                CinemachineShot shot = (CinemachineShot)clip.asset;
                CinemachineVirtualCameraBase cam = shot.VirtualCamera.Resolve(graph.GetResolver());
                // A camera reference that does not resolve in this graph leaves the clip's display
                // name unchanged.
                if (cam != null)
                    clip.displayName = cam.Name;
            }

            ScriptPlayable<CinemachineMixer> mixer = ScriptPlayable<CinemachineMixer>.Create(graph);
            mixer.SetInputCount(inputCount);
            return mixer;
        }
    }

    sealed class CinemachineShotPlayable : PlayableBehaviour
    {
        public CinemachineVirtualCameraBase VirtualCamera;
    }

}
