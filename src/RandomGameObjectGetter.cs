/*
 * Picks a random GameObject from a weighted list. A global chance decides first whether anything
 * is picked at all. On the first pick, the element chances are summed into a cached cumulative
 * table. Later picks reuse that table until RemoveElement clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RandomGameObjectGetter
{
    /// <summary>
    /// Pairs one GameObject with its weight. The weight is clamped into 0..1 when it is read.
    /// </summary>
    [Serializable]
    public class GameObjectChanceElement
    {

        #region GET/SET
        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public float chance
        {
            get
            {
                return Mathf.Clamp01(m_chance);
            }
        }
        #endregion

        #region PRIVATE FIELDS
        [SerializeField]
        private GameObject m_gameObject;


        [SerializeField, Range(0, 1)]
        private float m_chance;
        #endregion

    }

    #region GET / SET
    public List<GameObjectChanceElement> elements
    {
        get { return m_elements; }
    }

    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// Only removes an index below Count. Clearing m_chances makes the next pick rebuild the
    /// cumulative table from the remaining elements.
    /// </summary>
    public bool RemoveElement(int index)
    {
        if (index < m_elements.Count)
        {
            m_elements.RemoveAt(index);
            m_chances = null;
            m_maxChance = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns null if the list is null or empty, or if the global-chance roll fails. For example,
    /// chances 0.2, 0.5 and 0.3 build the table 0.2, 0.7, 1.0 with a max of 1.0. A roll of 0.6
    /// stops at the second entry.
    /// </summary>
    public GameObject GetElement()
    {
        if (m_elements != null && m_elements.Count > 0 && UnityEngine.Random.value <= m_globalChance)
        {
            // The table is built only when it is missing or empty. Later changes made through the
            // elements list are not picked up by this check.
            if (m_chances == null || m_chances.Length < 1)
            {
                m_chances = new float[m_elements.Count];
                m_maxChance = 0;
                for (var i = 0; i < m_elements.Count; i++)
                {
                    // Each entry is the running total up to and including element i. This lets the
                    // scan below return the first element whose total reaches the roll.
                    m_chances[i] = m_maxChance + m_elements[i].chance;
                    m_maxChance += m_elements[i].chance;
                }
            }

            // If every chance is zero, m_maxChance is 0 and the roll is 0. The first entry, 0,
            // then satisfies the comparison, so the first element is returned.
            var randomChance = UnityEngine.Random.value * m_maxChance;
            for (var i = 0; i < m_elements.Count; i++)
            {
                if (randomChance <= m_chances[i])
                {
                    return m_elements[i].gameObject;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// A direct lookup with no chance roll. It returns null when the list is null or the index is
    /// Count or higher.
    /// </summary>
    public GameObject GetElement(int index)
    {
        if (m_elements != null && m_elements.Count > index)
        {
            return m_elements[index].gameObject;
        }

        return null;
    }

    /// <summary>
    /// Uses the same weighted selection as GetElement(), but returns the chosen index, or -1 when
    /// nothing is picked.
    /// </summary>
    public int GetElementIndex()
    {
        if (m_elements != null && m_elements.Count > 0 && UnityEngine.Random.value <= m_globalChance)
        {
            if (m_chances == null || m_chances.Length < 1)
            {
                m_chances = new float[m_elements.Count];
                m_maxChance = 0;
                for (var i = 0; i < m_elements.Count; i++)
                {
                    m_chances[i] = m_maxChance + m_elements[i].chance;
                    m_maxChance += m_elements[i].chance;
                }
            }

            var randomChance = UnityEngine.Random.value * m_maxChance;
            for (var i = 0; i < m_elements.Count; i++)
            {
                if (randomChance <= m_chances[i])
                {
                    return i;
                }
            }
        }

        return -1;
    }

    #endregion

    #region PRIVATE FIELDS

    [SerializeField, Range(0, 1)]
    private float m_globalChance;

    [SerializeField]
    private List<GameObjectChanceElement> m_elements;

    /// <summary>
    /// The cumulative table and its total are runtime caches only. They are rebuilt lazily and are
    /// never saved with the object.
    /// </summary>
    [NonSerialized]
    private float[] m_chances;

    [NonSerialized]
    private float m_maxChance;

    #endregion

}
