/*
 * Holds the game's build switches and fixed settings as static read-only values. TestBuild,
 * ALL_LEVELS_IS_UNLOCKED and LOAD_DATA_FROM_DOCUMENTS are computed from BUILD_TYPE on every read,
 * so changing that one field switches all three together. With FinalRelease set, all three are
 * false.
 */
using UnityEngine;

namespace miraTo
{
	public static class Config
	{
		public enum BuildType { InternalTest = 0, ExternalTest = 1, FinalRelease = 2 }

		public static readonly BuildType BUILD_TYPE = BuildType.FinalRelease;

		public static bool SEND_ANALYTICS_DATA
		{
			get { return true; }
		}

		public static bool TestBuild
		{
			// True for both InternalTest and ExternalTest, while the two flags below are true only
			// for InternalTest.
			get { return BUILD_TYPE != BuildType.FinalRelease; }
		}

		public static bool ALL_LEVELS_IS_UNLOCKED
		{
			get { return BUILD_TYPE == BuildType.InternalTest; }
		}

		public static bool LOAD_DATA_FROM_DOCUMENTS
		{
			get { return BUILD_TYPE == BuildType.InternalTest; }
		}

		public static readonly bool TEST_ADS = false;

		// Important: When a new version of the game is released in the App Store, make sure to update the value below with the latest available version. Must be given as as e.g.: "1.5"
		public static readonly string BUILD_VERSION_FOR_PROMPT_UPDATE_DIALOG = "1.5";

		public static readonly string appStoreId = "YOUR_APP_STORE_ID";
		public static readonly string googlePlayId = "YOUR_GOOGLE_PLAY_ID";

		public static readonly float decalDistanceFromShape = 0.0001f;
		public static readonly float pixelToPointRatio = 0.01f;
		public static readonly int maxScore = 25000;
		public static readonly int totalLevel = 430;

		public static readonly int tweenIdGame = 100;
		/// <summary>
		/// Screen.width is read once, when the class is first initialized, and the value is not
		/// updated afterwards; a 1080-pixel-wide screen gives 43.2.
		/// </summary>
		public static readonly float dashlineThickness = Screen.width / 25f;

		public static readonly string layerName3DFront = "3D Front";
		public static readonly string layerNameUI = "UI";
		public static readonly string sortinglayerNameGameGUI = "Game GUI";
		public static readonly string sortingLayerNameGUI = "GUI";
		public static readonly string sortingLayerNameBackground = "Background";

		public static readonly string profilePictureCachePath = "Cache/ProfilePics/";
		public static readonly int profilePictureExpireDays = 3;

		/// <summary>
		/// For example, on a 1920-pixel-tall screen this gives a margin of 0.12 × 1920 = 230.4
		/// pixels.
		/// </summary>
		public static readonly float uiContentMargin = 0.12f; // (screen height) percent / 100;

		public static readonly string rawDataPath = "Assets/_RawData/";
		public static readonly string levelDataFilename = "LevelData";
		public static readonly string gameSettingsFilename = "GameSettings";
		public static readonly string dailyChallengeDataFilename = "DailyChallengeData";

		public static readonly bool FORCE_TO_USE_LOCAL_GAME_DATA = false;
	}
}
