/// <summary>
/// Ids of the clips in the sound and music databases (SoundData.id) that the game asks for by name.
/// </summary>
public static class AudioID
{
	public static class Music
	{
		public enum Menu : uint
		{
			MenuGeneric = 1,
			MenuCharacterSpecific = 2
		}

		/// <summary>
		/// The in-game tracks, played in turn.
		/// </summary>
		public static readonly uint[] InGameMusicIds = { 11, 12, 13 };
	}

	public static class Sound
	{
		public enum UI : uint
		{
			ButtonGeneric = 101,
			BuyComplete,
			BuyNoCoins,
			BuyUpgrade,
			ChangeSkin,
			DoubleReward,
			Scroll,
			ShowStar
		}
	}
}
