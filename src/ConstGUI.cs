/// <summary>
/// Integer ids for game screens and their sub-screens, kept as constants so callers pass plain
/// ints. Top-level ids run from 0 to 46 without gaps, with noGui as 0. Each nested class numbers
/// its own variants from 0, so a sub-id collides with ids elsewhere and means something only next
/// to its screen: Error.ConnectionError and mainMenu are both 1. Because C# const values are copied
/// into each compiled caller, renumbering one requires rebuilding every assembly that uses it. A
/// new screen id should take 47 so it does not reuse an existing value.
/// </summary>
public static class ConstGUI{

	public const int noGui = 0;

	public const int mainMenu = 1;
	public const int inapStore = 2;
	
	public const int consumableShop = 3;
	public const int customizerStore = 4;
	public const int config = 5;

	public const int levelsMenu = 6;
	public const int multiplayerHome = 7;

	public const int introIngame  = 8;
	
	public const int noCoins = 9;
	public const int ticketRandom = 10;
	public const int transactionInfo = 11;
	
	public const int pauseEndless  = 12;
	public const int pauseMissions  = 13;

	public const int basicTutorialIngame = 14;

	public const int revive = 15;

	public const int gameoverEndless = 16;
	public const int gameoverMissions = 17;
	public const int gameoverMultiplayer = 18;
	
	public const int highScore = 19;
	public const int error = 20;
	
	public const int ingameEndless = 21;
	public const int ingameMissions = 22;
	public const int ingameMultiplayer = 23;
	
	public const int multiplayerLobby = 24;
	public const int nicknameMultiplayer = 25;

	public const int multiplayerTutorial = 26;
	public const int buyPickupBox = 27;

	public const int busStation = 28;

    public const int selectLevel = 29;
	public const int rate = 30;
	
	public const int push = 31;
	public const int popupGeneric = 32;
	
	public const int counterDown = 33;
	public const int loadingIngame = 34;
	public const int dailyGift = 35;
	public const int facebook = 36;
	public const int configIOS = 37;
	public const int sets = 38;
	public const int noCoinsPremium = 39;
	public const int shareScreenshot = 40;
	public const int shareImage = 41;
	public const int tutorialPopUpLvls = 42;
	public const int tutorialPopUpMP = 43;
	public const int changeOrientation = 44;
	public const int skateParkTutorial = 45;

	public const int languageSelect = 46;

	public static class CustomizerStore {
		public const int characterSelection = 0;
		public const int boardSelection = 1;
		public const int bootsCustom = 2;
		public const int hatCustom = 3;
		public const int shirtCustom = 4;
		public const int pantCustom = 5;
		public const int setsCustom = 6;
	}
	public static class Error
	{
		public const int pickupNoSelected = 0;
		public const int ConnectionError = 1;

		public const int pickupsInsufficient = 2;
	}

	public static class Facebook{
		public const int connectLevels = 0;
		public const int connectMain = 1;
		public const int connected = 2;
		public const int shareFeed = 3;
	}

	public static class NoCoins {
		public const int noAvailableCoins = 0;
		public const int noAvailableGems = 1;
		public const int noAvailableCoinsGems = 2;
		public const int noPremiumAvailable = 3;
	}

	public static class PopupGeneric {
		public const int acceptNoTitle = 0;
		public const int acceptWithTitle = 1;
		public const int noYestWithTitle = 2;
		public const int notification = 3;
		public const int acceptNoTitleFacebook = 4;
		public const int unlockModeNotitle = 5;
		public const int selectOptionConsent = 6;
		public const int noYestWithoutTitle = 7;
	}

	public static class Push{
		public const int starterPack1 = 0;
		public const int starterPack2 = 1;
		public const int coinspack = 2;
		public const int OneTimeOfferPack = 3;
		public const int FreePremiumPack = 4;
		public const int Subscription1 = 5;
	}

	public static class Rate{
		public const int rateStars = 0;
		public const int rateFeedback = 1;
		public const int thanksFeedback = 2;
		public const int rateGooglePlay = 3;
		public const int rateSingleGooglePlay = 4;
	}

	public static class Revive{
		public const int Endless = 0;
		public const int Missions = 1;

	}

	public static class Sets{
		public const int buyCustomSet = 0;
		public const int equipCustomSet = 1;
		public const int buyLoroSet = 2;
		public const int showGuiToEquip = 3;
		public const int trySet = 4;
	}

	public static class TransactionInfo {
		public const int purchaseFailed = 0;
		public const int purchaseSuccess = 1;
		public const int rewardedAds = 2;
		public const int starterpackPuchased = 3;
	}

	public static class shareScreen{
		public const int shareEndless = 0;
		public const int shareMultiplayer = 1;
	}
}
