/// <summary>
/// Index of each camera configuration in CameraController's list.
/// </summary>
public enum CameraConfigIndex
{
	Default = 0,
	Boost = 1,
	Finish = 2
}
