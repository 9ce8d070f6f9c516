namespace BR.Attachment
{
	/// <summary>
	/// Which head parts a cloth attachment hides while it is worn.
	/// </summary>
	public enum ClothRemoveOnAttach
	{
		None = 0,
		All,
		Eyelids,
		Eyes,
		Head
	}
}
