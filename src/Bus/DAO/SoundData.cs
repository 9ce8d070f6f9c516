using DAO;
using UnityEngine;

namespace Bus.DAO
{
    /// <summary>
    /// One clip of a SoundDataBase: the id the game asks for (AudioID) and the clip's resource path.
    /// </summary>
    [System.Serializable]
    public class SoundData : AData
    {
        [SerializeField] private Asset m_audioClip = new Asset();

        public AudioClip audioClip
        {
            get { return m_audioClip.GetAsset<AudioClip>(); }
        }

        public string GetPath()
        {
            return m_audioClip.path;
        }

        /// <summary>
        /// Plays another clip under the same id; the clip loaded before is released.
        /// </summary>
        public void ChangePath(string path)
        {
            m_audioClip.ChangePath(path);
        }
    }

    /// <summary>
    /// Clips by id. SoundManager and the characters keep working copies (Instantiate) so that
    /// replacing clips never edits the shared asset.
    /// </summary>
    public class SoundDataBase : ADataBase<SoundDataBase, SoundData>
    {
        /// <summary>
        /// Null when no entry has that id.
        /// </summary>
        public AudioClip GetAudioClipById(uint id)
        {
            SoundData soundData = GetDataById((int)id);
            return soundData != null ? soundData.audioClip : null;
        }
    }
}
