// Stand-in for UnityEngine.Timeline (Unity's Timeline package): timeline, track and clip assets as data, and the track attributes; no timeline playback.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    /// <summary>A timeline asset: its tracks, and a duration that ends with its last clip.</summary>
    public class TimelineAsset : PlayableAsset
    {
        public enum MediaType { Animation = 0, Audio = 1, Texture = 2, Video = 3, Script = 4, Hybrid = 5, Group = 6 }

        List<TrackAsset> m_tracks = new List<TrackAsset>();

        /// <summary>Adds a new track of type T (how a timeline is built).</summary>
        public T CreateTrack<T>(TrackAsset parent, string name) where T : TrackAsset, new()
        {
            var track = CreateInstance<T>();
            track.name = name ?? typeof(T).Name;
            m_tracks.Add(track);
            return track;
        }

        public override double duration
        {
            get
            {
                double end = 0d;
                foreach (var t in m_tracks)
                    foreach (var c in t.GetClips()) end = Math.Max(end, c.end);
                return end;
            }
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Create(graph, m_tracks.Count);
    }

    /// <summary>A track: a list of clips; CreateTrackMixer makes the playable that mixes them.</summary>
    [Serializable]
    public abstract class TrackAsset : PlayableAsset
    {
        List<TimelineClip> m_clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips() => m_clips.ToArray();

        /// <summary>Adds a clip whose asset is a new T.</summary>
        public TimelineClip CreateClip<T>() where T : ScriptableObject, IPlayableAsset
        {
            var asset = CreateInstance<T>();
            double start = 0d;
            foreach (var c in m_clips) start = Math.Max(start, c.end);
            // An asset without a length of its own gets the engine's default clip length, 5 seconds.
            var clip = new TimelineClip { asset = asset, displayName = typeof(T).Name, start = start, duration = asset.duration > 0d ? asset.duration : 5d };
            m_clips.Add(clip);
            return clip;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) => Playable.Create(graph, inputCount);

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Create(graph);
    }

    /// <summary>A clip on a track: its asset and where it sits in time.</summary>
    [Serializable]
    public class TimelineClip
    {
        public Object asset { get; set; }
        public string displayName { get; set; }
        public double start { get; set; }
        public double duration { get; set; }
        public double end => start + duration;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public TrackColorAttribute(float r, float g, float b) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public TrackClipTypeAttribute(Type clipClass) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public TrackBindingTypeAttribute(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackMediaType : Attribute
    {
        public TrackMediaType(TimelineAsset.MediaType mt) { }
    }
}
