/*
 * Passes AddOne calls to the base counter only when the object carries a Spring of the configured
 * type.
 */
using UnityEngine;

public class SpringObjetiveCounter : ObjectiveCounter
{
    [SerializeField]
    Spring.SpringType m_springType;

    public override void AddOne(Collision c)
    {
        if (CheckCondition(c.gameObject))
        {
            base.AddOne(c);
        }
    }

    public override void AddOne(Collectable c)
    {
        if (CheckCondition(c.gameObject))
        {
            base.AddOne(c);
        }
    }

    public override void AddOne(GameObject obj)
    {
        if (CheckCondition(obj))
        {
            base.AddOne(obj);
        }
    }

    bool CheckCondition(GameObject go)
    {
        Spring spring = null;
        // Objects without a Spring component never count.
        if ((spring = go.GetComponent<Spring>()) != null && spring.springType == m_springType)
        {
            return true;
        }
        return false;
    }
}
