/*
 * Evaluates a four-point Bezier curve whose control points are stored in local space and returns
 * positions and directions in world space through the object's transform. It also finds the curve
 * parameter closest to a world point, using a coarse sampling pass followed by narrower refinement
 * passes.
 */
using UnityEngine;

public class BezierCurve : MonoBehaviour
{

	public Vector3[] points = null;

	public Vector3 GetPoint(float t) {
		return transform.TransformPoint(Bezier.GetPoint(
				points[0], points[1], points[2], points[3], t
			)
		);
	}

	/// <summary>
	/// Shifts sideways by x along the horizontal right vector, the cross product of world up and
	/// the curve direction.
	/// </summary>
	public Vector3 GetPoint(float t, float x) {
		return GetPoint(t) + Vector3.Cross(Vector3.up, GetDirection(t)) * x;
	}

	public Vector3 GetVelocity (float t) {
		// Subtracting transform.position removes translation, leaving the derivative rotated and
		// scaled into world space.
		return transform.TransformPoint(Bezier.GetFirstDerivative(
				points[0], points[1], points[2], points[3], t
			)) - transform.position;
	}

	public Vector3 GetDirection (float t) {
		return GetVelocity(t).normalized;
	}

	public Vector3 GetRight (float t, Vector3 up) {
		return Vector3.Cross(up, GetDirection(t));
	}

	public Vector3 GetRight (float t) { return GetRight(t, Vector3.up); }


	/// <summary>
	/// Default curve is a straight line along local z, from 0 to 120.
	/// </summary>
	public void Reset () {
		points = new Vector3[]{
			new Vector3(0f, 0f, 0f),
			new Vector3(0f, 0f, 40f),
			new Vector3(0f, 0f, 80f),
			new Vector3(0f, 0f, 120f)
		};
	}

	/// <summary>
	/// Samples aSteps evenly spaced t values from aStart, excluding aEnd, and returns the one with
	/// the smallest squared distance.
	/// </summary>
	float CPOB(Vector3 aP, float aStart, float aEnd, int aSteps)
	{
		aStart = Mathf.Clamp01(aStart);
		aEnd = Mathf.Clamp01(aEnd);

		float stepSize = (aEnd - aStart) / aSteps;
		float foundT = 0;
		float foundDist = float.MaxValue;
		for (int i = 0; i < aSteps; i++)
		{
			float t = aStart + stepSize * i;
			Vector3 pos = GetPoint(t);
			float dist = (pos - aP).sqrMagnitude;
			if (dist < foundDist)
			{
				foundDist = dist;
				foundT = t;
			}
		}
		return foundT;
	}
	public float ClosestTimeOnBezier(Vector3 aP)
	{
		// Coarse pass over t = 0, 0.1 … 0.9, then four passes around the best t with half-widths
		// 0.1, 0.1/9, 0.1/81 and 0.1/729, each clamped to 0..1.
		float bT = CPOB(aP, 0, 1, 10);

		float t = 0.1f;
		for (int i = 0; i < 4; i++)
		{
			bT = CPOB(aP, bT - t, bT + t, 10);
			t /= 9;
		}

		return bT;

	}
	public Vector3 ClosestPointOnBezier(Vector3 aP)
	{
		return GetPoint(ClosestTimeOnBezier(aP));
	}
}
