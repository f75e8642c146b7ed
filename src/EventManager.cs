/*
 * Acts as a global publish/subscribe hub. Gameplay, UI, data and settings code raise named
 * notifications through static methods, and every handler added to the matching static event is
 * called back. Each raiser checks whether its event has any handler and, if so, invokes it
 * synchronously on the caller's thread, so handlers run in subscription order before the raiser
 * returns. With no subscribers a call does nothing. Because the events are static, a handler stays
 * attached across scene loads until it is removed with -=, and the delegate keeps its target
 * object referenced until then.
 */
using UnityEngine;
using miraTo;

/// <summary>
/// Derives from MonoBehaviour but declares only static members, so no instance holds state. Raising
/// and subscribing work without this component being present in a scene.
/// </summary>
public class EventManager : MonoBehaviour {
	/// <summary>
	/// Each event has a raiser method named without the On prefix. Some names differ slightly:
	/// OnGamePause is raised by GamePaused, OnGameResume by GameResumed, and OnLevelCompleted by
	/// LevelComplete.
	/// </summary>
	public static event System.Action OnGameReady;
	public static event System.Action OnGameReset;
	public static event System.Action OnGameLateReset;

	public static event System.Action OnLevelWillStart;
	public static event System.Action OnLevelStart;
	public static event System.Action OnLevelFailed;
	public static event System.Action OnLevelCompleted;
	public static event System.Action OnLevelRestarted;
	/// <summary>
	/// Handlers receive the level number first and the reason string second.
	/// </summary>
	public static event System.Action<int, string> OnLevelQuit;
	public static event System.Action OnStageReady;
	public static event System.Action OnStageStart;
	public static event System.Action OnStageFailed;
	public static event System.Action OnStageCompleted;
	public static event System.Action<int> OnNewLevelUnlocked;
	public static event System.Action OnGamePause;
	public static event System.Action OnGameResume;
	public static event System.Action OnGameExit;
	public static event System.Action OnPlayerCollided;
	public static event System.Action OnExplodableStarCountChanged;
	public static event System.Action OnSliceableIronObjectCountChanged;
	public static event System.Action OnRemoveableIronObjectCountChanged;
	/// <summary>
	/// The float is passed to handlers exactly as the caller supplies it, and no range is enforced
	/// here.
	/// </summary>
	public static event System.Action<float> OnShapeSliced;
	public static event System.Action<Bonus> OnBonusThrowed;
	public static event System.Action<Bonus> OnBonusUsed;
	public static event System.Action<BoosterType> OnBoosterUsed;
	public static event System.Action<int> OnShieldCountChanged;
	public static event System.Action<miraTo.Direction> OnDragonBreathPowerUpUsed;
	public static event System.Action OnBossSmokeStart;
	public static event System.Action OnBossSmokeEnd;
	public static event System.Action OnPowerComboStart;
	public static event System.Action OnPowerComboEnd;
	/// <summary>
	/// Only the object and its new flag reach handlers. Nothing here records the previous value, so
	/// a handler that needs it must keep track itself.
	/// </summary>
	public static event System.Action<MoveableObject, bool> OnObjectActionVisibilityChanged;
	public static event System.Action<MoveableObject, bool> OnObjectActionFireStatusChanged;
	public static event System.Action OnHardCoinCountChanged;
	public static event System.Action OnSoftCoinCountChanged;
	/// <summary>
	/// Arrays are reference types, so every handler receives the same array instance. A handler
	/// that changes its contents changes what later handlers see.
	/// </summary>
	public static event System.Action<string[]> OnVGoodsChanged;
	public static event System.Action OnPopupLayerVisible;
	public static event System.Action OnPopupLayerInvisible;
	/// <summary>
	/// Parameters are amount, time and delay, in that order, matching FadeToBlack.
	/// </summary>
	public static event System.Action<float, float, float> OnFadeToBlack;
	/// <summary>
	/// Parameters are time and delay; unlike the black fade, this event has no amount.
	/// </summary>
	public static event System.Action<float,float> OnFadeToWhite;
	public static event System.Action<bool> OnMusicStatusChanged;
	public static event System.Action<bool> OnSoundStatusChanged;
	public static event System.Action<int> OnEnergyReceivedFromFriend;
	public static event System.Action<string> OnRoadblockUnlocked;
	public static event System.Action<string> OnRoadblockFriendPassReceived;
	public static event System.Action OnUserDataSaved;
	public static event System.Action OnUserDataSaveFailed;
	public static event System.Action OnAnyOfUserLevelStatusChanged;
	public static event System.Action OnUserRewardsChanged;
	public static event System.Action OnUserSegmentChanged;
	public static event System.Action OnFriendListForFriendRewardUpdated;
	/// <summary>
	/// Handlers get the Timer instance itself, so they can read its state directly; the bool is
	/// forwarded as given.
	/// </summary>
	public static event System.Action<Timer, bool> OnTimerStatusChanged;
	public static event System.Action<Timer> OnTimerIsUp;
	public static event System.Action OnAppUpdateRequired;
	public static event System.Action OnAppUpdateRecommended;
	public static event System.Action OnNewLevelDataReady;
	public static event System.Action OnNewGameSettingsReady;
	public static event System.Action OnNewDailyChallengeDataReady;
	public static event System.Action OnLevelDataChanged;
	public static event System.Action OnGameSettingsChanged;
	public static event System.Action OnDailyChallengeDataChanged;
	/// <summary>
	/// QualityLevelSettings is a struct, so each handler gets its own copy. Modifying it inside a
	/// handler does not change the settings stored in QualityManager.
	/// </summary>
	public static event System.Action<QualityManager.QualityLevelSettings> OnQualitySettingsChanged;
	public static event System.Action<string> OnSceneChanged;
	public static event System.Action OnLanguageChanged;
	public static event System.Action OnSpecialEventsUserDataUpdated;
	public static event System.Action OnSpecialEventsChanged;
	public static event System.Action<string> OnSpecialEventAssetChanged;
	public static event System.Action OnSpecialOffersChanged;
	public static event System.Action OnNewsDataUpdated;
	public static event System.Action<int> OnDailyChallengeCompleted;
	public static event System.Action OnDailyChallengeChanged;
	public static event System.Action OnDailyChallengeUserDataChanged;
	public static event System.Action<string, int> OnVGoodUsed;

	/// <summary>
	/// Every raiser below follows this pattern. The null check skips the call when nobody has
	/// subscribed, because invoking a null delegate throws NullReferenceException. If one handler
	/// throws, the remaining handlers of that event are not called and the exception propagates to
	/// whoever called the raiser.
	/// </summary>
	public static void GameReady()
	{
		if (OnGameReady != null) OnGameReady();
	}
	
	public static void GameLateReset()
	{
		if (OnGameLateReset != null) OnGameLateReset();
	}
	
	public static void GameReset()
	{
		if (OnGameReset != null) OnGameReset();
	}
	
	/// <summary>
	/// Nothing here orders LevelWillStart before LevelStart, or any event before another. The
	/// sequence in which events are raised is decided entirely by the calling code.
	/// </summary>
	public static void LevelWillStart()
	{
		if (OnLevelWillStart != null) OnLevelWillStart();
	}
	
	public static void LevelStart()
	{
		if (OnLevelStart != null) OnLevelStart();
	}
	
	public static void LevelFailed()
	{
		if (OnLevelFailed != null) OnLevelFailed();
	}
	
	public static void LevelComplete()
	{
		if (OnLevelCompleted != null) OnLevelCompleted();
	}
	
	public static void LevelRestarted()
	{
		if (OnLevelRestarted != null) OnLevelRestarted();
	}
	
	/// <summary>
	/// Only level and reason are forwarded to handlers, in the order declared by OnLevelQuit.
	/// </summary>
	public static void LevelQuit(string levelSetName, int level, string reason)
	{
		if (OnLevelQuit != null) OnLevelQuit(level, reason);
	}
	
	public static void StageReady()
	{
		if (OnStageReady != null) OnStageReady();
	}
	
	public static void StageStart()
	{
		if (OnStageStart != null) OnStageStart();
	}
	
	public static void StageFailed()
	{
		if (OnStageFailed != null) OnStageFailed();
	}
	
	public static void StageCompleted()
	{
		if (OnStageCompleted != null) OnStageCompleted();
	}
	
	public static void PlayerCollided()
	{
		if (OnPlayerCollided != null) OnPlayerCollided();
	}
	
	/// <summary>
	/// Handlers receive only the level number.
	/// </summary>
	public static void NewLevelUnlocked(string levelSetName, int level)
	{
		if (OnNewLevelUnlocked != null) OnNewLevelUnlocked(level);
	}
	
	public static void GamePaused()
	{
		if (OnGamePause != null) OnGamePause();
	}
	
	public static void GameResumed()
	{
		if (OnGameResume != null) OnGameResume();
	}
	
	public static void GameExit()
	{
		if (OnGameExit != null) OnGameExit();
	}
	
	/// <summary>
	/// The count events in this group carry no value. Handlers must query the current count from
	/// wherever it is kept.
	/// </summary>
	public static void ExplodableStarCountChanged()
	{
		if (OnExplodableStarCountChanged != null) OnExplodableStarCountChanged();
	}
	
	public static void SliceableIronObjectCountChanged()
	{
		if (OnSliceableIronObjectCountChanged != null) OnSliceableIronObjectCountChanged();
	}
	
	public static void RemoveableIronObjectCountChanged()
	{
		if (OnRemoveableIronObjectCountChanged != null) OnRemoveableIronObjectCountChanged();
	}
	
	/// <summary>
	/// The percentage reaches handlers unchanged. For example, ShapeSliced(0.35f) calls each
	/// handler with 0.35f.
	/// </summary>
	public static void ShapeSliced(float slicePercentage)
	{
		if (OnShapeSliced != null) OnShapeSliced(slicePercentage);
	}
	
	public static void BonusThrowed(Bonus bonus)
	{
		if (OnBonusThrowed != null) OnBonusThrowed(bonus);
	}
	
	public static void BonusUsed(Bonus bonus)
	{
		if (OnBonusUsed != null) OnBonusUsed(bonus);
	}
	
	/// <summary>
	/// The BoosterType value is forwarded as given, without validation.
	/// </summary>
	public static void BoosterUsed(BoosterType boosterType)
	{
		if (OnBoosterUsed != null) OnBoosterUsed(boosterType);
	}
	
	public static void ShieldCountChanged(int count)
	{
		if (OnShieldCountChanged != null) OnShieldCountChanged(count);
	}
	
	/// <summary>
	/// The direction value is forwarded to handlers unchanged.
	/// </summary>
	public static void DragonBreathPowerUpUsed(miraTo.Direction windDirection)
	{
		if (OnDragonBreathPowerUpUsed != null) OnDragonBreathPowerUpUsed(windDirection);
	}
	
	public static void BossSmokeStart()
	{
		if (OnBossSmokeStart != null) OnBossSmokeStart();
	}
	
	public static void BossSmokeEnd()
	{
		if (OnBossSmokeEnd != null) OnBossSmokeEnd();
	}
	
	public static void PowerComboStart()
	{
		if (OnPowerComboStart != null) OnPowerComboStart();
	}
	
	public static void PowerComboEnd()
	{
		if (OnPowerComboEnd != null) OnPowerComboEnd();
	}
	
	public static void ObjectActionVisibilityChanged(MoveableObject obj, bool visible)
	{
		if (OnObjectActionVisibilityChanged != null) OnObjectActionVisibilityChanged(obj, visible);
	}
	
	public static void ObjectActionFireStatusChanged(MoveableObject obj, bool fireStatus)
	{
		if (OnObjectActionFireStatusChanged != null) OnObjectActionFireStatusChanged(obj, fireStatus);
	}
	
	/// <summary>
	/// The coin events carry no amount. Handlers must read the new balance themselves.
	/// </summary>
	public static void HardCoinCountChanged()
	{
		if (OnHardCoinCountChanged != null) OnHardCoinCountChanged();
	}
	
	public static void SoftCoinCountChanged()
	{
		if (OnSoftCoinCountChanged != null) OnSoftCoinCountChanged();
	}
	
	/// <summary>
	/// The caller's array is passed straight through without being copied, so later changes by the
	/// caller are visible to any handler that kept a reference.
	/// </summary>
	public static void VGoodsChanged(string[] vGoods)
	{
		if (OnVGoodsChanged != null) OnVGoodsChanged(vGoods);
	}
	
	public static void PopupLayerVisible()
	{
		if (OnPopupLayerVisible != null) OnPopupLayerVisible();
	}
	
	public static void PopupLayerInvisible()
	{
		if (OnPopupLayerInvisible != null) OnPopupLayerInvisible();
	}
	
	/// <summary>
	/// The delay defaults to 0 when omitted. FadeToBlack(1f, 0.5f) therefore calls handlers with
	/// (1, 0.5, 0).
	/// </summary>
	public static void FadeToBlack(float amount, float time, float delay = 0)
	{
		if (OnFadeToBlack != null) OnFadeToBlack(amount, time, delay);
	}
	
	/// <summary>
	/// FadeToWhite(0.3f) calls handlers with (0.3, 0), because delay defaults to 0.
	/// </summary>
	public static void FadeToWhite(float time, float delay = 0)
	{
		if (OnFadeToWhite != null) OnFadeToWhite(time, delay);
	}
	
	/// <summary>
	/// The enabled flag is the new state after the change, as supplied by the caller.
	/// </summary>
	public static void MusicStatusChanged(bool enabled)
	{
		if (OnMusicStatusChanged != null) OnMusicStatusChanged(enabled);
	}
	
	public static void SoundStatusChanged(bool enabled)
	{
		if (OnSoundStatusChanged != null) OnSoundStatusChanged(enabled);
	}
	
	/// <summary>
	/// The count is forwarded unchanged, and zero or negative values are not filtered out.
	/// </summary>
	public static void EnergyReceivedFromFriend(int count)
	{
		if ( null != OnEnergyReceivedFromFriend ) OnEnergyReceivedFromFriend ( count );
	}
	
	public static void RoadblockUnlocked(string roadblockId)
	{
		if ( null != OnRoadblockUnlocked ) OnRoadblockUnlocked( roadblockId );
	}
	
	public static void RoadblockFriendPassReceived(string roadblockId)
	{
		if ( null != OnRoadblockFriendPassReceived ) OnRoadblockFriendPassReceived( roadblockId );
	}
	
	/// <summary>
	/// Saved and SaveFailed are separate events, so a listener that needs both outcomes must
	/// subscribe to each.
	/// </summary>
	public static void UserDataSaved()
	{
		if ( null != OnUserDataSaved ) OnUserDataSaved();
	}
	
	public static void UserDataSaveFailed()
	{
		if ( null != OnUserDataSaveFailed ) OnUserDataSaveFailed();
	}
	
	public static void AnyOfUserLevelStatusChanged() 
	{
		if ( null != OnAnyOfUserLevelStatusChanged ) OnAnyOfUserLevelStatusChanged();
	}
	
	public static void UserRewardsChanged() 
	{
		if ( null != OnUserRewardsChanged ) OnUserRewardsChanged();
	}
	
	public static void UserSegmentChanged()
	{
		if ( null != OnUserSegmentChanged ) OnUserSegmentChanged();
	}
	
	public static void FriendListForFriendRewardUpdated()
	{
		if ( null != OnFriendListForFriendRewardUpdated ) OnFriendListForFriendRewardUpdated();
	}
	
	/// <summary>
	/// The timer and its status reach handlers exactly as passed in.
	/// </summary>
	public static void TimerStatusChanged(Timer timer, bool status)
	{
		if ( null != OnTimerStatusChanged ) OnTimerStatusChanged ( timer, status );
	}
	
	public static void TimerIsUp(Timer timer)
	{
		if ( null != OnTimerIsUp ) OnTimerIsUp ( timer );
	}
	
	/// <summary>
	/// This is the same null-checked invocation as the others, only written across two lines.
	/// </summary>
	public static void AppUpdateRequired()
	{
		if (OnAppUpdateRequired != null) 
			OnAppUpdateRequired();
	}

	public static void AppUpdateRecommended()
	{
		if (OnAppUpdateRecommended != null) 
			OnAppUpdateRecommended();
	}

	/// <summary>
	/// The "Ready" events and the matching "Changed" events further down are independent. Raising
	/// one never raises the other.
	/// </summary>
	public static void NewLevelDataReady()
	{
		if ( null != OnNewLevelDataReady ) OnNewLevelDataReady();
	}

	public static void NewGameSettingsReady()
	{
		if ( null != OnNewGameSettingsReady ) OnNewGameSettingsReady();
	}

	public static void NewDailyChallengeDataReady()
	{
		if ( null != OnNewDailyChallengeDataReady ) OnNewDailyChallengeDataReady();
	}
	
	public static void LevelDataChanged()
	{
		if ( null != OnLevelDataChanged ) OnLevelDataChanged();
	}
	
	public static void GameSettingsChanged()
	{
		if ( null != OnGameSettingsChanged ) OnGameSettingsChanged();
	}

	public static void DailyChallengeDataChanged()
	{
		if ( null != OnDailyChallengeDataChanged ) OnDailyChallengeDataChanged();
	}

	/// <summary>
	/// QualityManager calls this from SetQualitySettings after storing the new settings and setting
	/// Unity's quality level. Handlers that read QualityManager.qualitySettings therefore already
	/// see the new values.
	/// </summary>
	public static void QualitySettingsChanged(QualityManager.QualityLevelSettings settings)
	{
		if ( null != OnQualitySettingsChanged ) OnQualitySettingsChanged(settings);
	}
	
	/// <summary>
	/// The scene name is only passed along. Nothing here loads or checks a scene.
	/// </summary>
	public static void SceneChanged(string sceneName)
	{
		if ( null != OnSceneChanged ) OnSceneChanged(sceneName);
	}
	
	public static void LanguageChanged()
	{
		if ( null != OnLanguageChanged ) OnLanguageChanged();
	}

	public static void SpecialEventsUserDataUpdated()
	{
		if ( null != OnSpecialEventsUserDataUpdated ) OnSpecialEventsUserDataUpdated();
	}

	public static void SpecialEventsChanged()
	{
		if ( null != OnSpecialEventsChanged ) OnSpecialEventsChanged();
	}

	/// <summary>
	/// Handlers get the event name string exactly as the caller passes it.
	/// </summary>
	public static void SpecialEventAssetChanged(string eventName)
	{
		if ( null != OnSpecialEventAssetChanged ) OnSpecialEventAssetChanged(eventName);
	}

	public static void SpecialOffersChanged()
	{
		if ( null != OnSpecialOffersChanged ) OnSpecialOffersChanged();
	}

	public static void NewsDataUpdated()
	{
		if ( null != OnNewsDataUpdated ) OnNewsDataUpdated();
	}

	public static void DailyChallengeChanged()
	{
		if ( null != OnDailyChallengeChanged ) OnDailyChallengeChanged();
	}
	
	/// <summary>
	/// The challenge id is forwarded unchanged.
	/// </summary>
	public static void DailyChallengeCompleted(int id)
	{
		if ( null != OnDailyChallengeCompleted ) OnDailyChallengeCompleted(id);
	}

	public static void DailyChallengeUserDataChanged()
	{
		if ( null != OnDailyChallengeUserDataChanged ) OnDailyChallengeUserDataChanged();
	}

	/// <summary>
	/// Handlers receive the name and the count, in that order.
	/// </summary>
	public static void VGoodUsed(string name, int count)
	{
		if ( null != OnVGoodUsed ) OnVGoodUsed(name, count);
	}
	

//////////////////////////////////////////////////////////////////////////////////////////
//                              TUTORIAL EVENTS
	
	public static event System.Action<string> OnTutorialStart; // parameter: tutorial name
	public static event System.Action<string> OnTutorialComplete; // parameter: tutorial name
	/// <summary>
	/// Ready, Start and End are three separate events. Nothing here enforces their order for a
	/// single TutorialAction.
	/// </summary>
	public static event System.Action<TutorialAction> OnTutorialActionReady;
	public static event System.Action<TutorialAction> OnTutorialActionEnd;
	public static event System.Action<TutorialAction> OnTutorialActionStart;
	

	/// <summary>
	/// The tutorial raisers use the same null-checked, synchronous invocation as the events above.
	/// </summary>
	public static void TutorialStart(string tutorialName)
	{
		if ( null != OnTutorialStart ) OnTutorialStart(tutorialName);
	}

	public static void TutorialComplete(string tutorialName)
	{
		if ( null != OnTutorialComplete ) OnTutorialComplete(tutorialName);
	}

	/// <summary>
	/// The same TutorialAction reference is passed to every handler, so state changed on it by one
	/// handler is visible to the next.
	/// </summary>
	public static void TutorialActionReady(TutorialAction action)
	{
		if ( null != OnTutorialActionReady ) OnTutorialActionReady(action);
	}

	public static void TutorialActionStart(TutorialAction action)
	{
		if ( null != OnTutorialActionStart ) OnTutorialActionStart(action);
	}

	/// <summary>
	/// This raises OnTutorialActionEnd, which is declared before OnTutorialActionStart; declaration
	/// order has no effect on when either is raised.
	/// </summary>
	public static void TutorialActionEnd(TutorialAction action)
	{
		if ( null != OnTutorialActionEnd ) OnTutorialActionEnd(action);
	}
}
