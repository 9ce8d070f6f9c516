namespace BR.Multiplayer
{
	/// <summary>
	/// The multiplayer version this build plays with. The lobby names the matches it creates after
	/// it, so only players of the same version meet in a match.
	/// </summary>
	public class MultiplayerBuildVersion
	{
		private readonly int m_currentLocalVersion;

		public MultiplayerBuildVersion(int localVersion)
		{
			m_currentLocalVersion = localVersion;
		}

		public int currentLocalVersion
		{
			get { return m_currentLocalVersion; }
		}
	}
}
