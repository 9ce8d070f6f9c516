/*
 * Keeps an obstacle's placement in street-relative terms and converts it to and from world space.
 * In modulePosition, x is the lateral offset along the curve's right vector, y is the height and z
 * is the distance along the street. m_time is that distance divided by the street length, the
 * parameter passed to the street's curve. moduleRotation is the rotation relative to the curve
 * direction. The Adjust methods write the transform from these values, while AdjustToT and the
 * SetAdjust methods read the transform back into them.
 */
using UnityEngine;


public class ObstacleController : MonoBehaviour {
    [SerializeField]
    private Vector3 m_modulePosition;
    [SerializeField]
    private Vector3 m_moduleRotation;
    [SerializeField]
    private float m_time;
    [SerializeField]
    private bool m_ignoreFlip;
    [SerializeField]
    private bool m_flipScale;
    [SerializeField]
    private bool m_indestructible;
    [SerializeField]
    private bool m_killOnWalkOver;
    [SerializeField]
    private BezierCurve m_respawnPath;

    /// <summary>
    /// This flag is not serialized, and SetAdjustPosition does not change it, unlike
    /// SetAdjustRotation with m_adjustRotation.
    /// </summary>
    private bool m_adjustPosition = true;
    [SerializeField]
    private bool m_adjustRotation = true;

    public bool adjustPosition
    {
        get { return m_adjustPosition; }
    }

    public bool adjustRotation
    {
        get { return m_adjustRotation; }
    }

    public Vector3 modulePosition
    {
        get
        {
            return m_modulePosition;
        }
        set
        {
            m_modulePosition = value;
        }
    }

    public Vector3 moduleRotation
    {
        get
        {
            return m_moduleRotation;
        }
        set
        {
            m_moduleRotation = value;
        }
    }

    public float time {
        get {
            return m_time;
        }
    }

    public bool ignoreFlip {
        get {
            return m_ignoreFlip;
        }
    }

    public bool flipScale {
        get {
            return m_flipScale;
        }
    }

    public bool indestructible
    {
        get { return m_indestructible; }
    }

    public bool killOnWalkOver
    {
        get { return m_killOnWalkOver; }
        set { m_killOnWalkOver = value; }
    }

    /// <summary>
    /// Projects the point onto the respawn curve when one is assigned; otherwise the point is
    /// returned unchanged.
    /// </summary>
    public Vector3 GetRespawnPosition(Vector3 worldPoint)
    {
        if(m_respawnPath != null)
            return m_respawnPath.ClosestPointOnBezier(worldPoint);

        return worldPoint;
    }

    /// <summary>
    /// Adjust the current object's position from its local space to global space, according to the referenced StreetController.
    /// </summary>
    /// <param name="str">Reference StreetController</param>
    public void AdjustPositionToModulePosition(StreetController str)
    {
        // Unlike AdjustToModulePos, this method does not check the adjustPosition flag.
        if (str != null)
        {
            // Example: a z of 30 on a street of length 120 gives a time of 0.25 along the curve.
            m_time = modulePosition.z / str.streetLength;
            transform.position = str.pathCurve.GetPoint(m_time);
            transform.position += str.pathCurve.GetRight(m_time) * modulePosition.x;
            transform.position += Vector3.up * modulePosition.y;
        }
        else
        {
            // Without a street, the stored values are used directly as local coordinates.
            transform.localPosition = modulePosition;
        }
    }
    /// <summary>
    /// Adjust the current object's Rotation from its local space to global space, according to the referenced StreetController.
    /// </summary>
    /// <param name="str">Reference StreetController</param>
    public void AdjustRotationToModulePosition(StreetController str)
    {
        if (!adjustRotation) return;

        if (str != null)
        {
            m_time = modulePosition.z / str.streetLength;
            // Applies the path frame first and then the stored offset rotation; SetAdjustRotation
            // computes the inverse of this product.
            transform.rotation = Quaternion.LookRotation(str.pathCurve.GetDirection(m_time), Vector3.up) * Quaternion.Euler(moduleRotation);
        }
        else
        {
            transform.localEulerAngles = moduleRotation;
        }
    }

    /// <summary>
    /// Adjust the current object's position and Rotation from its local space to global space, according to the referenced StreetController.
    /// </summary>
    /// <param name="str">Reference StreetController</param>
    public void AdjustToModulePos(StreetController str)
    {
        if (str != null)
        {
            // The time is refreshed even when both flags are off.
            m_time = modulePosition.z / str.streetLength;

            if (adjustPosition)
            {
                transform.position = str.pathCurve.GetPoint(time);
                transform.position += str.pathCurve.GetRight(time) * modulePosition.x;
                transform.position += Vector3.up * modulePosition.y;
            }

            if (adjustRotation)
            {
                transform.rotation = Quaternion.LookRotation(str.pathCurve.GetDirection(time), Vector3.up) * Quaternion.Euler(moduleRotation);
            }
        }
        else
        {
            if (adjustPosition)
            {
                transform.localPosition = modulePosition;
            }

            if (adjustRotation)
            {
                transform.localEulerAngles = moduleRotation;
            }
        }
    }

    /// <summary>
    /// Adjust the current object's position from its global space back to its local space, according to the referenced StreetController.
    /// </summary>
    /// <param name="str">Reference StreetController</param>
    public void AdjustToT(StreetController str)
    {
        // Keeps the existing time and rebuilds the other two coordinates from where the transform
        // now is, so an object moved sideways or upward stays at the same distance along the
        // street.
        if (str)
        {
            var point 			= str.pathCurve.GetPoint(time);
            var direction 		= str.pathCurve.GetDirection(time);
            var right 			= str.pathCurve.GetRight(time);
            // Only x and y of the relative position are kept. The object is then snapped back onto
            // the cross-section at that time, dropping any offset along the direction.
            var v               = point.GetRelativePosition(right, Vector3.up, direction, transform.position);
            m_modulePosition    = new Vector3(v.x, v.y, time * str.streetLength);

            transform.position 	= point + right * v.x + Vector3.up * v.y;
        }
    }

    /// <summary>
    /// Passing false changes nothing. When no street is given, the one under the object is looked
    /// up; if none is found, the stored values stay as they were.
    /// </summary>
    public void SetAdjustPosition(bool value, StreetController str = null)
    {
        if (value)
        {
            if (str == null)
            {
                str = PathController.GetStreetAt(transform.position);
            }

            if (str)
            {
                // Finds the curve parameter nearest to the object and stores it as the new time.
                m_time              = str.pathCurve.ClosestTimeOnBezier(transform.position);
                var point 			= str.pathCurve.GetPoint(time);
                var direction 		= str.pathCurve.GetDirection(time);
                var right 			= str.pathCurve.GetRight(time);
                var v               = point.GetRelativePosition(right, Vector3.up, direction, transform.position);
                m_modulePosition    = new Vector3(v.x, v.y, time * str.streetLength);
            }
        }
    }

    public void SetAdjustRotation(bool value, StreetController str = null)
    {
        if (value)
        {
            if (str == null)
            {
                str = PathController.GetStreetAt(transform.position);
            }

            if (str)
            {
                // Uses its own curve parameter and leaves m_time untouched.
                float t             = str.pathCurve.ClosestTimeOnBezier(transform.position);

                // Stores the rotation relative to the path frame, so
                // AdjustRotationToModulePosition rebuilds the current world rotation from it.
                m_moduleRotation    =  (Quaternion.Inverse(Quaternion.LookRotation(str.pathCurve.GetDirection(t), Vector3.up)) * transform.rotation).eulerAngles;

                m_adjustRotation    = true;
            }
        }
        else
        {
            m_adjustRotation = false;
        }
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor, so the module values
    /// start from the object's current placement.
    /// </summary>
    void Reset()
    {
        SetAdjustPosition(true, null);
        SetAdjustRotation(true, null);
    }
}
