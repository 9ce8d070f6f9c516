// Stand-in for UnityEngine.Playables (Unity engine): Playable handles, PlayableGraph, PlayableBehaviour/PlayableAsset, ScriptPlayable<T> and ExposedReference<T>; no graph evaluation.
using System;

namespace UnityEngine
{
    /// <summary>Where exposed references of assets are resolved (a PlayableDirector in the engine).</summary>
    public interface IExposedPropertyTable
    {
        Object GetReferenceValue(PropertyName id, out bool idValid);
    }

    /// <summary>A name used as a key, compared by its string.</summary>
    public struct PropertyName : IEquatable<PropertyName>
    {
        readonly string m_name;

        public PropertyName(string name) { m_name = name ?? string.Empty; }

        public static implicit operator PropertyName(string name) => new PropertyName(name);
        public bool Equals(PropertyName other) => (m_name ?? string.Empty) == (other.m_name ?? string.Empty);
        public override bool Equals(object other) => other is PropertyName p && Equals(p);
        public override int GetHashCode() => (m_name ?? string.Empty).GetHashCode();
        public override string ToString() => m_name ?? string.Empty;
    }

    /// <summary>A reference an asset keeps to a scene object, resolved through an IExposedPropertyTable.</summary>
    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public PropertyName exposedName;
        public Object defaultValue;

        /// <summary>The table's object for exposedName if it has one, else defaultValue.</summary>
        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null)
            {
                var o = resolver.GetReferenceValue(exposedName, out bool valid);
                if (valid) return o as T;
            }
            return defaultValue as T;
        }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }

    /// <summary>The state behind a Playable handle (handles are structs that share it).</summary>
    public sealed class PlayableHandle
    {
        internal int inputCount;
        internal object behaviour;
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    /// <summary>What a ScriptPlayable runs.</summary>
    public interface IPlayableBehaviour { }

    public interface IPlayableAsset
    {
        double duration { get; }
        Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    /// <summary>A graph of playables; here it only carries the resolver for exposed references.</summary>
    public struct PlayableGraph
    {
        internal IExposedPropertyTable m_resolver;

        public IExposedPropertyTable GetResolver() => m_resolver;
    }

    /// <summary>A node of a PlayableGraph.</summary>
    public struct Playable : IPlayable
    {
        internal PlayableHandle m_handle;

        public static Playable Create(PlayableGraph graph, int inputCount = 0)
            => new Playable { m_handle = new PlayableHandle { inputCount = inputCount } };

        public PlayableHandle GetHandle() => m_handle;
    }

    /// <summary>A playable that runs a new T.</summary>
    public struct ScriptPlayable<T> : IPlayable where T : class, IPlayableBehaviour, new()
    {
        internal PlayableHandle m_handle;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
            => new ScriptPlayable<T> { m_handle = new PlayableHandle { inputCount = inputCount, behaviour = new T() } };

        public PlayableHandle GetHandle() => m_handle;

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable { m_handle = playable.m_handle };
    }

    public static class PlayableExtensions
    {
        public static void SetInputCount<U>(this U playable, int value) where U : struct, IPlayable
        {
            var h = playable.GetHandle();
            if (h != null) h.inputCount = Math.Max(0, value);
        }
    }

    /// <summary>Base for the code that runs inside a ScriptPlayable.</summary>
    public abstract class PlayableBehaviour : IPlayableBehaviour { }

    /// <summary>An asset that makes playables (a timeline, a track, a clip's asset) and lasts duration seconds.</summary>
    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
        public virtual double duration => 0d;
    }
}
