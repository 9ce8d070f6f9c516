/*
 * Holds an inspector-set prize: which multiplayer consumable it grants, how many, and the sprite
 * to show. The properties are read-only, so other code can read them but not change them.
 */
using UnityEngine;

public class PickupPrize : MonoBehaviour {

    [SerializeField]
    private MultiplayerConsumableType m_type;
    public MultiplayerConsumableType type
    {
        get
        {
            return m_type;
        }
    }

    [SerializeField]
    private Sprite m_sprite;
    public Sprite sprite
    {
        get
        {
            return m_sprite;
        }
    }

    [SerializeField]
    private int m_quantity;
    public int quantity
    {
        get
        {
            return m_quantity;
        }
    }

}
