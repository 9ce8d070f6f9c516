// Stand-in for UnityEngine.AudioClip's members (Unity engine): length and sample data sizes; no sample data.
namespace UnityEngine
{
    public sealed partial class AudioClip
    {
        public int samples { get; private set; }
        public int frequency { get; private set; } = 44100;

        /// <summary>Seconds: samples / frequency (0 for a placeholder).</summary>
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        /// <summary>A clip of that many samples per channel; its length is lengthSamples / frequency.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = System.Math.Max(0, lengthSamples), frequency = frequency };
        }
    }
}
