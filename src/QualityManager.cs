using System;
using UnityEngine;
using miraTo;


/// <summary>
/// Quality manager. That class has some current quality level settings due to current device's quality preset.
/// User can change quality presets(high, medium and low) and battery save mode(true or false) in game settings popup.
/// </summary>
public class QualityManager
{
	private static bool _init;
	private static QualityPreset _selectedQualityPreset;
	private static QualityLevelSettings _qualitySettings;
	private static bool _batterySaveMode;

	private const string qualityPresetKey = "QualityPreset";
	private const string batterySaveModeKey = "BatterySaveMode";

	///<summary>
	/// Current quality settings.
	///</summary>
	public static QualityLevelSettings qualitySettings
	{
		get { return _qualitySettings; }
	}

	///<summary>
	/// Selected quality preset due to quality level.
	///</summary>
	public static QualityPreset selectedQualityPreset
	{
		get { return _selectedQualityPreset; }
	}

	///<summary>
	/// Returns true if battery save mode is active, false otherwise.
	///</summary>
	public static bool batterySaveMode
	{
		get { return _batterySaveMode; }
	}

	///<summary>
	/// Initiates quality settings due to saved presets.
	///</summary>
	public static void Init()
	{
		// The guard makes Init idempotent, so repeated calls do not re-apply or re-log the saved
		// preset.
		if ( !_init )
		{
			_init = true;
		
			if ( PlayerPrefs.HasKey(batterySaveModeKey) )
				_batterySaveMode = PlayerPrefs.GetString(batterySaveModeKey) == Utils.ConvertToShortString(true);

			// Save is false here because the value was just read from PlayerPrefs. The battery
			// save flag has been restored from its saved key above, if one exists.
			if ( PlayerPrefs.HasKey(qualityPresetKey) ) 
				SetQuality( GetQualitySettings(PlayerPrefs.GetString(qualityPresetKey)), _batterySaveMode, false);
		}
	}

	///<summary>
	/// Gets quality preset due to quality level.
	///</summary>
	private static QualityLevelSettings GetQualitySettings(QualityPreset preset, bool batterySaveMode = false)
	{
		QualityLevelSettings settings = new QualityLevelSettings();

		switch (preset)
		{
			// Only High has its own mapping. Medium and Low both fall through to the all-Low
			// default, and even High keeps game and material quality at Medium.
			case QualityPreset.High:
				settings.gameQuality = QualityLevel.Medium;
				settings.particleQuality = QualityLevel.High;
				settings.materialQuality = QualityLevel.Medium;
				break;
			
			default:
				settings.gameQuality = QualityLevel.Low;
				settings.particleQuality = QualityLevel.Low;
				settings.materialQuality = QualityLevel.Low;
				break;
		}
		
		return settings;
	}

	///<summary>
	/// Sets quality with quality level name.
	///</summary>
	public static void SetQuality(string presetName)
	{
		// The name is parsed leniently: an unknown name falls back to High, which is then saved
		// under the preset key.
		SetQuality( GetQualitySettings(presetName), _batterySaveMode );
	}

	///<summary>
	/// Sets quality preset and makes it current.
	///</summary>
	private static void SetQuality(QualityPreset preset, bool batterySaveMode, bool save = true)
	{
		// Battery save is logged and passed along but does not change the resulting settings,
		// because GetQualitySettings ignores that argument.
		Debug.Log(" * Game Quality Preset: " + preset + " - Battery Save Mode: " + Utils.ConvertToString(batterySaveMode) );

		_selectedQualityPreset = preset;
		SetQualitySettings( GetQualitySettings(preset, batterySaveMode) );

		if ( save ) PlayerPrefs.SetString(qualityPresetKey, preset.ToString());
	}

	///<summary>
	/// Sets battery save mode to current quality preset
	///</summary>
	public static void SetBatterySaveMode(bool enabled, bool save = true)
	{
		_batterySaveMode = enabled;
		// Re-applies the current preset, which raises OnQualitySettingsChanged and also rewrites
		// the preset key in PlayerPrefs, whatever the save argument is.
		SetQuality(_selectedQualityPreset, enabled);

		if ( save ) PlayerPrefs.SetString(batterySaveModeKey, Utils.ConvertToShortString(enabled));
	}

	///<summary>
	/// Sets quality settings as parameters.
	///</summary>
	private static void SetQualitySettings(QualityLevelSettings settings)
	{
		_qualitySettings = settings;
		// Medium and High both map to Unity quality index 1. The project must define at least two
		// quality levels for index 1 to exist. Passing true applies expensive changes, such as
		// anti-aliasing, immediately.
		QualitySettings.SetQualityLevel(settings.gameQuality == QualityLevel.Low ? 0 : 1, true);
		
		// Raised on every apply, including an apply with unchanged values, so listeners should
		// tolerate repeats.
		EventManager.QualitySettingsChanged( settings );
	}

	///<summary>
	/// Returns quality preset as given name as parameter.
	///</summary>
	private static QualityPreset GetQualitySettings(string type)
	{
		// High is the fallback for a null name or an unrecognised one. Enum.Parse is
		// case-sensitive here and also accepts numeric strings, so "2" parses to High.
		QualityPreset result = QualityPreset.High;
		try
		{
			result = (QualityPreset)System.Enum.Parse( typeof(QualityPreset), type );
			return result;
		}
		catch ( System.Exception e )
		{
			Debug.LogWarning("Undefined Quality Presets: " + type + " - Message: " + e.Message);
			return result;
		}
	}

	///<summary>
	/// You can change quality settings in runtime with that debugging method.
	///</summary>
	public static void DrawDebugGUI()
	{
		// Draws three columns (Game, Material, Particle), each with one button per QualityLevel.
		// With buttons 120 wide and a 10 margin, the Particle column starts 130 px from the right
		// edge, and each column sits 120 px further left than the previous one. This must be
		// called from OnGUI.
		Vector2 buttonSize = new Vector2(120, 30);
		Vector2 pos = new Vector2(Screen.width - buttonSize.x - 10, 60);
		var array = System.Enum.GetValues(typeof(QualityLevel));
		for (int i = 0; i < array.Length; ++i)
		{
			var qualityLevel = (QualityLevel)array.GetValue(i);
			if ( GUI.Button(new Rect(new Vector2(pos.x - buttonSize.x * 2, pos.y + i * buttonSize.y), buttonSize), "Game " + qualityLevel) )
			{
				// The struct is copied, then one field is changed, so only that dimension moves.
				// The selected preset and PlayerPrefs are left untouched, so the override is lost
				// on the next SetQuality call.
				var settings = _qualitySettings;
				settings.gameQuality = qualityLevel;
				SetQualitySettings(settings);
			}
		}

		for (int i = 0; i < array.Length; ++i)
		{
			var qualityLevel = (QualityLevel)array.GetValue(i);
			if ( GUI.Button(new Rect(new Vector2(pos.x - buttonSize.x, pos.y + i * buttonSize.y), buttonSize), "Material " + qualityLevel) )
			{
				var settings = _qualitySettings;
				settings.materialQuality = qualityLevel;
				SetQualitySettings(settings);
			}
		}

		for (int i = 0; i < array.Length; ++i)
		{
			var qualityLevel = (QualityLevel)array.GetValue(i);
			if ( GUI.Button(new Rect(new Vector2(pos.x, pos.y + i * buttonSize.y), buttonSize), "Particle " + qualityLevel) )
			{
				var settings = _qualitySettings;
				settings.particleQuality = qualityLevel;
				SetQualitySettings(settings);
			}
		}
	}

	///<summary>
	/// Quality level settings. Contains game, particle and material qualities.
	///</summary>
	public struct QualityLevelSettings
	{
		public QualityManager.QualityLevel gameQuality;
		public QualityManager.QualityLevel particleQuality;
		public QualityManager.QualityLevel materialQuality;
	
		public QualityLevelSettings(QualityManager.QualityLevel aGameQuality, QualityManager.QualityLevel aParticleQuality, QualityManager.QualityLevel aMaterialQuality)
		{
			gameQuality = aGameQuality;
			particleQuality = aParticleQuality;
			materialQuality = aMaterialQuality;
		}
	}

	///<summary>
	/// Quality level enumeration.
	///</summary>
	public enum QualityLevel
	{
		Low = 0,
		Medium = 1,
		High = 2,
	}

	///<summary>
	/// Quality preset enumeration.
	///</summary>
	public enum QualityPreset
	{
		Low = 0,
		Medium = 1,
		High = 2
	}	
}
