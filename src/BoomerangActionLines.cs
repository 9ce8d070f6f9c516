/*
 * Builds world positions at a fixed path distance for projectiles to aim at, with one position per
 * chosen lane. If the street has no more lanes than the requested lines, every lane is used.
 * Otherwise the choice starts from the character's nearest lane: it runs inward from an edge lane,
 * or zig-zags outward from a middle lane. PathController turns each distance and lane index into a
 * position.
 */
using BR;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoomerangActionLines
{
    /// <summary>
    /// Lane indices relative to the character; the defaults assume lane 0 and are overwritten by
    /// UpdateLanesPos.
    /// </summary>
    public class ProjectileLanePos
    {
        public int current;
        public int right = 1;
        public int farRight = 2;
        public int left = -1;
        public int farLeft = -2;
    }

    StreetController m_Street = null;
    float m_distance;
    int m_lines;
    ProjectileLanePos lanes;
    Vector3 vecDistance;

    public BoomerangActionLines(StreetController street, float distance, int lines)
    {
        this.m_Street = street;
        this.m_distance = distance;
        this.m_lines = lines;
    }

    void UpdateLanesPos(int charLane)
    {
        lanes = new ProjectileLanePos();
        lanes.current = charLane;
        lanes.left = charLane - 1;
        lanes.right = charLane + 1;
        lanes.farLeft = charLane - 2;
        lanes.farRight = charLane + 2;
    }

    //LAST CHARACTER LANE
    int GetCurrentLine()
    {
        return GameRules.current.character.motor.nearestLane;
    }

    public List<Vector3> SetActionLines()
    {
        int maxLane = m_Street.maxLane;
        int minLane = m_Street.minLane;
        // Lane count assuming minLane <= 0 <= maxLane; e.g. minLane -2 and maxLane 2 give 2 + 2 +
        // 1 = 5.
        int streetCount = Math.Abs(maxLane) + Math.Abs(minLane) + 1;
        List<Vector3> tempArry = new List<Vector3>();

        if (streetCount > m_lines)
        {
            int charlane = GetCurrentLine();

            UpdateLanesPos(charlane);

            int targetLane = lanes.current;

            //IF IN BORDER
            if (charlane == minLane)
            {
                // From the left edge, counts down from m_lines - 1 lanes inward to the edge; e.g.
                // minLane -2 and m_lines 3 add lanes 0, -1, -2.
                for (int i = lanes.current + (m_lines - 1); i >= minLane; i--)
                {
                    tempArry.Add(PathController.Instance.GetPositionLaneIndex(m_distance, i));
                }
            }
            else if (charlane == maxLane)
            {
                // Mirror of the left edge case: e.g. maxLane 2 and m_lines 3 add lanes 0, 1, 2.
                for (int i = lanes.current - (m_lines - 1); i <= maxLane; i++)
                {
                    tempArry.Add(PathController.Instance.GetPositionLaneIndex(m_distance, i));
                }
            }

            //IF NORMAL PATH
            else
            {
                // Adds exactly m_lines positions. Trace with lane 0 and m_lines 4: adds 0 and
                // picks 1 at random; adds 1, and since preTargetLane is still 0 it jumps to -1;
                // adds -1, and since preTargetLane is now 1 it picks a far lane; adds that far
                // lane.
                int limit = m_lines;
                int preTargetLane = lanes.current;
                while (limit > 0)
                {
                    // ADD CURRENT TARGET TO LIST
                    tempArry.Add(PathController.Instance.GetPositionLaneIndex(m_distance, targetLane));

                    // IF CURRENT LANE
                    if (targetLane == lanes.current)
                    {
                        int[] randSDLane = new[] { lanes.right, lanes.left };
                        targetLane = randSDLane[(UnityEngine.Random.Range(0, randSDLane.Length))];
                    }
                    // IF RIGHT LANE
                    else if (targetLane == lanes.right)
                    {
                        if (preTargetLane == lanes.current)
                        {
                            preTargetLane = targetLane;
                            targetLane = lanes.left;
                        }
                        else if (preTargetLane == lanes.left)
                        {
                            preTargetLane = targetLane;

                            // If both far lanes sit on or past the street edges, either one is
                            // chosen at random; otherwise the far right lane is used unless it
                            // lies beyond maxLane. E.g. lanes -2..2 with the character at 1:
                            // farRight 3 exceeds 2, so farLeft -1 is taken.
                            if (lanes.farLeft <= minLane && lanes.farRight >= maxLane)
                            {
                                int[] randSDLane = new[] { lanes.farRight, lanes.farLeft };
                                targetLane = randSDLane[(UnityEngine.Random.Range(0, randSDLane.Length))];
                            }
                            else
                            {
                                targetLane = lanes.farRight > maxLane ? lanes.farLeft : lanes.farRight;
                            }
                        }
                    }
                    // IF LEFT LANE
                    else if (targetLane == lanes.left)
                    {
                        if (preTargetLane == lanes.current)
                        {
                            preTargetLane = targetLane;
                            targetLane = lanes.right;
                        }
                        else if (preTargetLane == lanes.right)
                        {
                            preTargetLane = targetLane;

                            if (lanes.farLeft <= minLane && lanes.farRight >= maxLane)
                            {
                                int[] randSDLane = new[] { lanes.farRight, lanes.farLeft };
                                targetLane = randSDLane[(UnityEngine.Random.Range(0, randSDLane.Length))];
                            }
                            else
                            {
                                targetLane = lanes.farRight > maxLane ? lanes.farLeft : lanes.farRight;
                            }
                        }
                    }

                    // Once a far lane is reached no branch matches, so any remaining iterations
                    // repeat that far lane.
                    limit--;
                }
            }
        }
        // IF FEW LANES
        else
        {
            // Few lanes: every lane from minLane to maxLane in order, regardless of m_lines or the
            // character's lane.
            for (int i = minLane; i <= maxLane; i++)
            {
                tempArry.Add(PathController.Instance.GetPositionLaneIndex(m_distance, i));
            }
        }

        return tempArry;
    }
}
