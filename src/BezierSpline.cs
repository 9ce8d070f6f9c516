using UnityEngine;

/// <summary>
/// A chain of cubic Bézier curves in local space: points 0..3 make the first curve, and each further curve
/// adds three points, starting at the last point of the one before. A looped spline ends where it starts.
/// </summary>
public class BezierSpline : MonoBehaviour
{
	[SerializeField]
	private Vector3[] m_points = null;

	[SerializeField]
	private bool m_loop;

	public bool Loop
	{
		get { return m_loop; }
	}

	private int CurveCount
	{
		get { return (m_points.Length - 1) / 3; }
	}

	/// <summary>
	/// Maps t over the whole spline (0..1) onto one curve: returns the index of its first point and sets t
	/// to the time within that curve. E.g. with 2 curves, t 0.75 is the second curve at 0.5.
	/// </summary>
	private int GetCurveStart(ref float t)
	{
		int curve;
		if (t >= 1f)
		{
			t = 1f;
			curve = CurveCount - 1;
		}
		else
		{
			t = Mathf.Clamp01(t) * CurveCount;
			curve = (int)t;
			t -= curve;
		}
		return curve * 3;
	}

	public Vector3 GetPoint(float t)
	{
		int i = GetCurveStart(ref t);
		return transform.TransformPoint(Bezier.GetPoint(m_points[i], m_points[i + 1], m_points[i + 2], m_points[i + 3], t));
	}

	private Vector3 GetVelocity(float t)
	{
		int i = GetCurveStart(ref t);
		// Subtracting the position leaves the derivative with only rotation and scale applied.
		return transform.TransformPoint(Bezier.GetFirstDerivative(m_points[i], m_points[i + 1], m_points[i + 2], m_points[i + 3], t)) - transform.position;
	}

	public Vector3 GetDirection(float t)
	{
		return GetVelocity(t).normalized;
	}
}
