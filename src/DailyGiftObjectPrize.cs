/*
 * Looks up a configured BusPrize by its store id, returning the first match in the serialized
 * array or null when none matches.
 */
using BR.Store;
using UnityEngine;

public class DailyGiftObjectPrize : MonoBehaviour
{
    [SerializeField]
    private BusPrize[] m_busPrizes;

    public BusPrize GetPrize(string id)
    {
        for (int i = 0; i < m_busPrizes.Length; i++)
        {
            if(m_busPrizes[i].storeId.Equals(id))
                return m_busPrizes[i];
        }

        return null;
    }                  
}
