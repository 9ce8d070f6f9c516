/*
 * A serializable entry holding a plain name string and an icon asset reference, resolved to a
 * Sprite each time the icon is read.
 */
using DAO;
using UnityEngine;

namespace Bus.DAO
{
    [System.Serializable]
    public class FlagData : AData
    {
        [SerializeField] private string m_flagName;
        [SerializeField] private Asset m_icon;

        public string flagName
        {
            get { return m_flagName; }
        }

        public Sprite icon
        {
            get { return m_icon.GetAsset<Sprite>(); }
        }
    }
}
