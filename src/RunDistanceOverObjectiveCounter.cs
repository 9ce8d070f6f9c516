/*
 * A conditional counter fed by the character's distance updates and switched on and off by game
 * objects. Each DistanceUpdated event passes the distance to UpdateQuantity.
 * StartCounting(GameObject) starts the base counter when the object passes the in-check, and
 * StopCounting(GameObject) stops it when the object fails the out-check. Both checks match the
 * object against any of m_checkStrings by name, tag or layer, or test its parent street's
 * environment against m_streetMask. The listener is added in Start and removed in OnDestroy.
 */
using System.Linq;
using UnityEngine;

public class RunDistanceOverObjectiveCounter : ConditionalObjectiveCounter
{
    /// <summary>
    /// Read only by the StreetMask check, as the set of accepted environment types.
    /// </summary>
    [SerializeField]
    EnviromentType m_streetMask;
    [SerializeField]
    CheckProperty m_propertyToCheck = CheckProperty.Name;
    /// <summary>
    /// Any one entry matching is enough; only a null or empty array matches every object.
    /// </summary>
    [SerializeField]
    string[] m_checkStrings = new string[1];

    void Start()
    {
        Messenger.AddListener<float>(BusEvent.CharacterEvents.DistanceUpdated, UpdateQuantity);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Messenger.RemoveListener<float>(BusEvent.CharacterEvents.DistanceUpdated, UpdateQuantity);
    }

    protected bool CheckStringOut(GameObject obj)
    {
        bool check = false;
        if (m_checkStrings == null || m_checkStrings.Length <= 0)
        {
            check = true;
        }
        else
        {
            // Stops at the first match; because the result is a plain yes or no, the backward
            // order has no effect.
            for (int i = m_checkStrings.Length - 1; i >= 0 && !check; i--)
            {
                switch (m_propertyToCheck)
                {
                    case CheckProperty.Name:
                        check = obj.name.Contains(m_checkStrings[i], System.StringComparison.OrdinalIgnoreCase);
                        break;
                    case CheckProperty.Tag:
                        check = obj.CompareTag(m_checkStrings[i]);
                        break;
                    case CheckProperty.Layer:
                        check = LayerMask.LayerToName(obj.layer) == m_checkStrings[i];
                        break;
                    case CheckProperty.StreetMask:
                        StreetController streetController = obj.GetComponentInParent<StreetController>();
                        // In the out-check, an object with no StreetController among its parents
                        // counts as matching, so it never stops counting.
                        check = streetController == null || m_streetMask.Contains(streetController.enviromentType);
                        break;
                    default:
                        break;
                }
            }
        }
        return check;
    }

    protected bool CheckStringIn(GameObject obj)
    {
        bool check = false;
        if (m_checkStrings == null || m_checkStrings.Length <= 0)
        {
            check = true;
        }
        else
        {
            for (int i = m_checkStrings.Length - 1; i >= 0 && !check; i--)
            {
                switch (m_propertyToCheck)
                {
                    case CheckProperty.Name:
                        check = obj.name.Contains(m_checkStrings[i], System.StringComparison.OrdinalIgnoreCase);
                        break;
                    case CheckProperty.Tag:
                        check = obj.CompareTag(m_checkStrings[i]);
                        break;
                    case CheckProperty.Layer:
                        check = LayerMask.LayerToName(obj.layer) == m_checkStrings[i];
                        break;
                    case CheckProperty.StreetMask:
                        StreetController streetController = obj.GetComponentInParent<StreetController>();
                        // The in-check needs a StreetController, so an object without one never
                        // starts counting.
                        check = streetController != null && m_streetMask.Contains(streetController.enviromentType);
                        break;
                    default:
                        break;
                }
            }
        }
        return check;
    }

    public virtual void StartCounting(GameObject obj)
    {
        if (CheckStringIn(obj))
        {
            base.StartCounting();
        }
    }

    public virtual void StopCounting(GameObject obj)
    {
        // Stops only when obj fails the out-check. With StreetMask, for example, an object whose
        // street type is outside the mask stops counting, while one inside the mask or with no
        // street leaves counting on.
        if (!CheckStringOut(obj))
        {
            base.StopCounting();
        }
    }

    /// <summary>
    /// This override and those below add no behaviour; each passes straight to the base
    /// implementation.
    /// </summary>
    public override void StartCounting()
    {
        base.StartCounting();
    }

    public override void StopCounting()
    {
        base.StopCounting();
    }

    public override void StartCountingCollectable(Collectable c)
    {
        base.StartCountingCollectable(c);
    }

    public override void StopCountingCollectable(Collectable c)
    {
        base.StopCountingCollectable(c);
    }

    public override void AddQuantity(float value)
    {
        base.AddQuantity(value);
    }

    public override void AddQuantity(int value)
    {
        base.AddQuantity(value);
    }

    public override void SetQuantity(float value)
    {
        base.SetQuantity(value);
    }

    public override void SetQuantity(int value)
    {
        base.SetQuantity(value);
    }

    public override void UpdateQuantity(float value)
    {
        base.UpdateQuantity(value);
    }

    public override void AddOne()
    {
        base.AddOne();
    }

    public override void AddOne(Collectable c)
    {
        base.AddOne(c);
    }

    public override void AddOne(Collision c)
    {
        base.AddOne(c);
    }

    /// <summary>
    /// Same as the obstacle counter's options, plus StreetMask, which tests the parent
    /// StreetController's environment type and ignores the strings.
    /// </summary>
    enum CheckProperty
    {
        Tag,
        Name,
        Layer,
        StreetMask
    }
}
