/// <summary>
/// Three Bezier control-point modes valued 0 to 2, with Free as the default.
/// </summary>
public enum BezierControlPointMode {
	Free,
	Aligned,
	Mirrored
}
