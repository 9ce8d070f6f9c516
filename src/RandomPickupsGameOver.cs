/*
 * Holds a designer-set prize table in which each entry gives coin and pickup box amounts, looked
 * up directly by finishing position.
 */
using UnityEngine;

public class RandomPickupsGameOver : MonoBehaviour
{
    [SerializeField]
    Prize[] m_prizes;

    public Prize GetPrize(int position)
    {
        // Position 0 returns the first entry, and a position past the end throws
        // IndexOutOfRangeException.
        return m_prizes[position];
    }

    [System.Serializable]
    public class Prize
    {
        [SerializeField]
        float m_coinsQuantity;

        [SerializeField]
        float m_pickupsBoxQuantity;

        public float coinsQuantity { get { return m_coinsQuantity; } }
        public float pickupsBoxQuantity { get { return m_pickupsBoxQuantity; } }

    }
}
