using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Keeps an ordered chain of streets laid end to end and maps a single distance along that chain to
/// world positions, directions and lanes. Distances run from m_startDistance (length already
/// removed from the front) up to m_maxLength (end of the last street).
/// </summary>
public class PathController : MonoBehaviour {
    private static PathController m_current;
    #region Serialized
    [SerializeField]
    private List<StreetController> m_streetList; //Streets available in the scene
    [SerializeField]
    private float m_maxLength;
    [SerializeField]
    private float m_startDistance;
    /// <summary>
    /// Shared scratch accumulator used by several lookups, so those methods are not reentrant with
    /// each other.
    /// </summary>
    float lS;
    #endregion
    #region Properties & Fields
    public static PathController Instance {
        get {
            return m_current;
        }
        set {
            m_current = value;
        }
    }
    public float maxLength {
        get { return m_maxLength; }
    }
    public StreetController lastStreet {
        get {
            if (m_streetList != null && m_streetList.Count > 0) return m_streetList[m_streetList.Count - 1];
            return null;
        }
    }
    #endregion
    #region Methods
    void Awake () {
        m_current = this;
        m_streetList = new List<StreetController>();
    }

    /// <summary>
    /// Adds a street to the end of the road (procedural)
    /// </summary>
    /// <param name="newStreet">New street to add to the end of the path</param>
    public void AddToPath(StreetController newStreet) {
        if(m_streetList.Count > 0) {
            // The new street starts where the current chain ends, facing along the last street's
            // end direction, so pieces join without gaps.
            newStreet.transform.forward = GetDirection(m_maxLength);
            newStreet.transform.position = GetPosition(m_maxLength, 0f, true);
        } else {
            newStreet.transform.forward = Vector3.forward;
            newStreet.transform.position = Vector3.zero;
        }

        m_streetList.Add(newStreet);
        // m_maxLength must grow by exactly the added length or every distance lookup after this
        // point is shifted.
        m_maxLength += newStreet.streetLength;
        newStreet.transform.parent = transform;
    }
    /// <summary>
    /// Changes last street to a new one
    /// </summary>
    public void ChangeLastStreet(StreetController newStreet){
        if (m_streetList.Count > 0) {
            StreetController toDestroy = m_streetList[m_streetList.Count - 1];
            // Subtract the old length before positioning the replacement so it is placed at the
            // end of the remaining chain, not after the removed street.
            m_maxLength -= toDestroy.streetLength;
            m_streetList.RemoveAt(m_streetList.Count - 1);
            Destroy(toDestroy.gameObject);

            if (m_streetList.Count > 0) {
                newStreet.transform.forward = GetDirection(m_maxLength);
                newStreet.transform.position = GetPosition(m_maxLength, 0f, true);
            } else {
                newStreet.transform.forward = Vector3.forward;
                newStreet.transform.position = Vector3.zero;
            }
            m_streetList.Add(newStreet);
            m_maxLength += newStreet.streetLength;
            newStreet.transform.parent = transform;
        }
    }
    /// <summary>
    /// Gets the distance between two points in streets
    /// </summary>
    /// <param name="street1">In which street is the first point</param>
    /// <param name="point1">The local distance of point 1</param>
    /// <param name="street2">In which street is the second point</param>
    /// <param name="point2">The local distance of point 2</param>
    public float GetDistanceBetween(StreetController street1, float point1, StreetController street2, float point2) {
        float gap = 0f;
        // Every street is visited by this loop; a point lying on no listed street leaves its index
        // at -1 and the result is just the summed gap.
        int count = m_streetList.Count;
        int f0 = -1;
        int f1 = -1;
        for(int i = 0; i < count; i++) {
            if (m_streetList[i] == street1) {
                f0 = i;
                if (f1 >= 0) break;
            }
            if (m_streetList[i] == street2) {
                f1 = i;
                if (f0 >= 0) break;
            }
            // Whole streets strictly between the two points add their full length; the two end
            // streets only add partial lengths below.
            if ((f0 >= 0 || f1 >= 0) && m_streetList[i] != street2 && m_streetList[i] != street1)
                gap += m_streetList[i].streetLength;
        }

        if (f0 >= 0 && f1 >= 0) {
            if (f0 < f1) {
                // Example: street1 is 40 long with point1 at 10 and point2 is 5 into a later
                // street, so the gap gains 30 + 5 on top of the streets in between.
                gap += m_streetList[f0].streetLength - point1;
                gap += point2;
            } else if (f0 > f1) {
                gap += m_streetList[f1].streetLength - point2;
                gap += point1;
            } else if (f0 == f1) {
                gap = Mathf.Abs(point1 - point2);
            }
        }
        return gap;
    }
    /// <summary>
    /// Deletes all streets and resets distances
    /// </summary>
    public void Reset() {
        int total = m_streetList.Count;
        for (int i = 0; i < total; i++) {
            Destroy(m_streetList[i].gameObject);
        }
        m_streetList.Clear();
        m_maxLength = 0;
        // Both counters return to zero so global distances restart from the first street added
        // after a reset.
        m_startDistance = 0;
    }

    /// <summary>
    /// Removes streets that are behind a certain distance
    /// </summary>
    public void DestroyBehind(float distance) {
        // Walks backwards from the end; once the running start of a street drops below the cut
        // distance, that street and all before it are removed.
        lS = m_maxLength;
        for (int i = m_streetList.Count - 1; i >= 0; i--) {
            if (lS < distance) {
                for (int j = i; j >= 0; j--) {
                    // Removed length moves into m_startDistance so global distances of the
                    // surviving streets stay unchanged.
                    m_startDistance += m_streetList[j].streetLength;
                    Destroy(m_streetList[j].gameObject);
                    m_streetList.RemoveAt(j);
                }
                break;
            } else {
                lS -= m_streetList[i].streetLength;
            }
        }
    }

    /// <summary>
    /// Returns the street where distance is present on the path
    /// </summary>
    public StreetController GetStreetAt(float distance) {
        lS = m_maxLength;
        for(int i = m_streetList.Count - 1;  i >= 0; i--) {
            // Street i covers the range from lS minus its length up to lS; distances below the
            // first street fall through and return null.
            if(lS - m_streetList[i].streetLength <= distance) {
                return m_streetList[i];
            } else {
                lS -= m_streetList[i].streetLength;
            }
        }
        return null;
    }

    public static StreetController GetStreetAt(Vector3 worldPoint, bool trySphere = true) {
        StreetController street = null;
        // NameToLayer gives a layer index, which is turned into a one-bit mask for the raycast.
        int mask = LayerMask.NameToLayer("Floor");
        // Casts straight down from high above so the hit depends only on x and z, not on the
        // point's height.
        Ray ray = new Ray(new Vector3(worldPoint.x, 1000f, worldPoint.z), Vector3.down);
        RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, 1 << mask);
        if (hits != null && hits.Length > 0) {
            for (int i = 0; street == null && hits.Length > i; i++) {
                street = hits[i].collider.GetComponent<StreetController>();
                if (street == null) {
                    street = hits[i].collider.GetComponentInParent<StreetController>();
                }
                // Disabled streets are ignored so the search carries on to the next hit.
                if (street != null && !street.isActiveAndEnabled) street = null;
            }
            return street;
        } else if (trySphere) {
            // When the thin ray misses, a 100-unit-radius sphere cast finds the nearest floor, for
            // example for points just off the road edge.
            hits = new RaycastHit[1] { new RaycastHit() };
            bool hit = Physics.SphereCast(ray, 100f, out hits[0], Mathf.Infinity, 1 << mask);
            if (hit) {
                for (int i = 0; street == null && hits.Length > i; i++) {
                    street = hits[i].collider.GetComponent<StreetController>();
                    if (street == null) {
                        street = hits[i].collider.GetComponentInParent<StreetController>();
                    }
                    if (street != null && !street.isActiveAndEnabled) street = null;
                }
                return street;
            }
        }

        return street;
    }

    public static float GetLocalTimeAt(Vector3 worldPoint) {
        StreetController street = GetStreetAt(worldPoint);
        if(street != null) {
            return street.pathCurve.ClosestTimeOnBezier(worldPoint);
        }
        return -1;
    }

    public int GetStreetIndex(StreetController str) {
        int endLoop = m_streetList.Count;
        for(int i = 0; i < endLoop; i++) {
            if(m_streetList[i] == str) {
                return i;
            }
        }

        return -1;
    }

    public StreetController GetStreetAt(int index) {
        if(index > -1 && index < m_streetList.Count) {
            return m_streetList[index];
        }
        return null;
    }

    public bool IsLastStreet(StreetController str) {
        return (m_streetList.Count > 0 && m_streetList[m_streetList.Count - 1] == str);
    }

    /// <summary>
    /// Returns local distance given a global distance in the path
    /// </summary>
    /// <param name="globalDistance">Global distance</param>
    /// <returns>The local distance on success, else 0</returns>
    public float GetLocalDistance(float globalDistance) {
        lS = m_maxLength;
        for(int i = m_streetList.Count - 1;  i >= 0 && lS >= globalDistance; i--) {
            lS -= m_streetList[i].streetLength;
            if(lS <= globalDistance) {
                return globalDistance - lS;
            }
        }
        return 0f;
    }

    /// <summary>
    /// Returns the global distance given a world point in the path
    /// </summary>
    /// <param name="worldPoint">3D world point</param>
    /// <returns>The global distance on success, else 0</returns>
    public float GetDistance(Vector3 worldPoint) {
        float dist = 0f;
        StreetController street = GetStreetAt(worldPoint);
        if (street) {
            // The curve parameter runs from 0 to 1, so multiplying by the street length gives a
            // local distance, assuming the curve is close to evenly spaced.
            float localDist = street.pathCurve.ClosestTimeOnBezier(worldPoint) * street.streetLength;
            return GetGlobalDistance(street, localDist);
        }
        return dist;
    }

    /// <summary>
    /// Returns the global distance given a local point in a certain street
    /// </summary>
    /// <param name="street">The street on which to search for the point</param>
    /// <param name="localDistance">The local distance in the street</param>
    /// <returns>The global distance on success, else 0</returns>
    public float GetGlobalDistance(StreetController street, float localDistance) {
        // Starts from m_startDistance so results match distances of streets already destroyed
        // behind the player.
        lS = m_startDistance + localDistance;
        int total = m_streetList.Count;
        for (int i = 0; i < total; i++) {
            if (m_streetList[i] == street) {
                return lS;
            }

            lS += m_streetList[i].streetLength;
        }

        //Should not, in theory, ever reach this point, otherwise the distances are wrong
        return 0;
    }

    /// <summary>
    /// Converts a 1D distance value to a 3D world position
    /// </summary>
    /// <param name="distance">1D distance</param>
    /// <param name="lane">Lane type</param>
    /// <param name="allowOverflow">Should the distance pass over the end/start of a Bezier curve</param>
    /// <returns>The position of the distance given the street, else Vector3.zero</returns>
    public Vector3 GetPosition(float distance, float lane = 0f, bool allowOverflow = true, bool trySphere = false) {
        lS = m_maxLength;
        float gap = 0f;
        int i = 0;
        float currTime = 0f;
        Vector3 worldPoint = Vector3.zero;

        //Check if distance fits on this path
        if (distance == m_startDistance) {
            worldPoint = m_streetList[i].pathCurve.GetPoint(currTime);
        } else if (distance < m_startDistance) {
            if (allowOverflow) {
                gap = m_startDistance - distance;
                // Before the start, the point is extended backwards along the first street's
                // starting direction by the missing gap.
                worldPoint = m_streetList[i].pathCurve.GetPoint(currTime) - m_streetList[i].pathCurve.GetDirection(currTime) * gap;
            }
        } else {
            for (i = m_streetList.Count - 1; i >= 0; i--) {
                lS -= m_streetList[i].streetLength;

                if (lS <= distance) {
                    // A positive gap means the distance is past the end of the last street; it is
                    // then extended straight along the end direction.
                    gap = distance - lS - m_streetList[i].streetLength;
                    if (gap <= 0) {
                        // Example: street from 100 to 140 and distance 110 gives time (110 - 100)
                        // / 40 = 0.25.
                        currTime = (distance - lS) / m_streetList[i].streetLength;
                        worldPoint = m_streetList[i].pathCurve.GetPoint(currTime);
                    } else if (allowOverflow) {
                        currTime = 1f;
                        worldPoint = m_streetList[i].pathCurve.GetPoint(currTime) + m_streetList[i].pathCurve.GetDirection(currTime) * gap;
                    }
                    break;
                }
            }
        }

        if (lane != 0) {
            // Cross of up and forward points to the right, so positive lane values shift right and
            // negative values shift left.
            Vector3 cross = Vector3.Cross(Vector3.up, m_streetList[i].pathCurve.GetDirection(currTime));
            worldPoint += (cross * lane);
            if (!allowOverflow) {
                float laneSign = Mathf.Sign(lane);
                // Without overflow, the point steps back toward the centre in 0.1-unit steps until
                // it lies on a street, at most 100 steps (10 units).
                for (int k = 0; !GetStreetAt(worldPoint, trySphere) && k < 100; k++) {
                    worldPoint -= (cross * laneSign * 0.1f);
                }
            }
        }

        return worldPoint;
    }

    public Vector3 GetPositionLaneIndex(float distance, int lane, bool allowOverflow = true) {
        lS = m_maxLength;
        float gap = 0f;
        int i = 0;
        float currTime = 0f;
        Vector3 worldPoint = Vector3.zero;

        //Check if distance fits on this path
        if (distance == m_startDistance) {
            worldPoint = m_streetList[i].pathCurve.GetPoint(currTime);
        } else if (distance < m_startDistance) {
            if (allowOverflow) {
                gap = m_startDistance - distance;
                worldPoint = m_streetList[i].pathCurve.GetPoint(currTime) - m_streetList[i].pathCurve.GetDirection(currTime) * gap;
            }
        } else {
            for (i = m_streetList.Count - 1; i >= 0; i--) {
                lS -= m_streetList[i].streetLength;

                if (lS <= distance) {
                    gap = distance - lS - m_streetList[i].streetLength;
                    if (gap <= 0) {
                        currTime = (distance - lS) / m_streetList[i].streetLength;
                        worldPoint = m_streetList[i].pathCurve.GetPoint(currTime);
                    } else if (allowOverflow) {
                        currTime = 1f;
                        worldPoint = m_streetList[i].pathCurve.GetPoint(currTime) + m_streetList[i].pathCurve.GetDirection(currTime) * gap;
                    }
                    break;
                }
            }
        }

        if (lane != 0) {
            Vector3 cross = Vector3.Cross(Vector3.up, m_streetList[i].pathCurve.GetDirection(currTime));
            float laneDistance = m_streetList[i].laneDistance;
            // The lane index is scaled by the street's own lane width; 0 is the centre line.
            worldPoint += (cross * laneDistance * lane);
        }

        return worldPoint;
    }

    public Vector3 GetNearestPoint(Vector3 worldPoint) {
        StreetController street = GetStreetAt(worldPoint);
        if (street) {
            return street.pathCurve.ClosestPointOnBezier(worldPoint);
        }
        return worldPoint;
    }

    public int GetNearestLane(float worldDistance, Vector3 worldPoint) {
        Vector3 forward = GetDirection(worldDistance);
        Vector3 right = Vector3.Cross(Vector3.up, forward);
        float laneDist = this.GetStreetAt(worldDistance).laneDistance;
        // The sideways offset from the centre, divided by lane width and rounded, gives the lane
        // index, e.g. offset 2.6 with width 2.5 gives lane 1.
        return Mathf.RoundToInt(GetPosition(worldDistance).GetRelativePosition(right, Vector3.up, forward, worldPoint).x / this.GetStreetAt(worldDistance).laneDistance);
    }

    public Vector3 GetDirection(float distance) {
        lS = m_maxLength;
        // Distances at or before the start use the first street's starting direction.
        if (distance <= m_startDistance) {
            return m_streetList[0].pathCurve.GetDirection(0f);
        }

        int total = m_streetList.Count;
        for(int i = total -1; i >= 0; i--) {
            lS -= m_streetList[i].streetLength;
            if(lS <= distance) {
                return m_streetList[i].pathCurve.GetDirection((distance - lS)/m_streetList[i].streetLength);
            }
        }

        // Only reached when the distance lies outside every street.
        return Vector3.zero;
    }
    #endregion
}
