/*
 * Static banner-ad hooks keyed by a LaunchScene value. getShowBanner picks a zone identifier
 * string for the given scene and then marks the ad as visible through InfoManager's singleton.
 */
using UnityEngine;

public class BurstlyBinding
{
	public static void getInitBanner()
	{
	}

	public static void getShowDMOBanner()
	{
	}

	public static void getShowBanner(LaunchScene sScene)
	{
		string zoneId;
		switch(sScene)
		{
		case LaunchScene.BootUp:
			zoneId = "<BURSTLY_ZONE_ID_BOOT_UP>";
			break;
		case LaunchScene.EpisodeFinished:
			zoneId = "<BURSTLY_ZONE_ID_EPISODE_FINISHED>";
			break;
		case LaunchScene.EpisodeSelectionScreen:
			zoneId = "<BURSTLY_ZONE_ID_EPISODE_SELECTION>";
			break;
		case LaunchScene.AchievementsScreen:
			zoneId = "<BURSTLY_ZONE_ID_ACHIEVEMENTS>";
			break;
		case LaunchScene.GameFinished:
			zoneId = "<BURSTLY_ZONE_ID_GAME_FINISHED>";
			break;
		case LaunchScene.LevelSelectionScreen:
			zoneId = "<BURSTLY_ZONE_ID_LEVEL_SELECTION>";
			break;
		// A scene without its own case, including a value cast from outside the enum's range,
		// falls back to the achievements identifier.
		default:
			zoneId = "<BURSTLY_ZONE_ID_ACHIEVEMENTS>";
			break;
		}
		InfoManager.GetInstance().SetAdVisible();
	}
	public static void getHideBanner()
	{
	}

	#region FOR ENUM e.g.: BurstlyBinding.LaunchScene.LevelSelectionScreen
	public enum LaunchScene
	{
		BootUp,
		EpisodeFinished,
		GameFinished,
		EpisodeSelectionScreen,
		LevelSelectionScreen,
		AchievementsScreen
	}
	#endregion FOR ENUM
}
