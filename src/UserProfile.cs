/*
 * Holds one user's settings, progress flags and exercise scores, and stores them as JSON in a
 * per-user folder through UnifiedIO. Static methods manage the set of profiles and keep the loaded
 * one in Active. Load deserializes a profile, converts values from older program versions, records
 * the last user, reads scores and raises ProfileLoadEvent. Several setters act at once: they raise
 * change events, load language data or set the listener volume, so deserializing or resetting a
 * profile does the same.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

public class UserProfile
{
	/// <summary>
	/// Set by Load, or to a fresh default when Load fails. LoadScores and SaveScores build paths
	/// from this profile's Name, not the instance's. Json.NET skips it because it is static.
	/// </summary>
	public static UserProfile Active = null;

	/// <summary>
	/// Create gives a profile with exactly this name level 9, Hard difficulty and all first-time
	/// flags off.
	/// </summary>
	public const string HackzUserName = "desbloqueartudo!";

	/// <summary>
	/// Scales MasterVolume into AudioListener.volume; for example, MasterVolume 0.5 gives 0.15.
	/// </summary>
	public const float BaseProgramVolume = 0.3f;


	//
	// Properties that are serialized
	//

	public string Name = null;
	/// <summary>
	/// Save stamps this with 21901, and Load converts values when it is below 21600.
	/// </summary>
	public int ProgramVersion = 0;

	/// <summary>
	/// Private but serialized under the JSON key "Language", so a stored language tag string still
	/// fills it; Load reads it only below version 21600.
	/// </summary>
	[Obsolete("Please use Language instead, which is an enum.")]
	[JsonProperty("Language")]
	string LanguageAsString = null;

	/// <summary>
	/// The setter loads language data immediately, even during deserialization. global:: is needed
	/// because this property's name hides the Language class.
	/// </summary>
	[JsonProperty("LanguageZone")]
	public LanguageZone Language
	{
		get
		{
			return languageZone;
		}
		set
		{
            languageZone = value;
            global::Language.Load(value);
		}
	}

	private LanguageZone languageZone;

	private float soundDelay = 0;

	/// <summary>
	/// Every set raises SoundDelayChangeEvent, including sets from SetDefaultOptions and
	/// deserialization.
	/// </summary>
	public float SoundDelay
	{
		get
		{
			return soundDelay;
		}
		set
		{
			soundDelay = value;
            Events.Raise(new SoundDelayChangeEvent() { SoundDelay = value });
        }
	}
	public float SoundDelay2 {get;set;}

	/// <summary>
	/// Create writes this field directly for the special name, so that change raises no
	/// DifficultyChangeEvent.
	/// </summary>
	private Difficulty difficulty;

	public Difficulty Difficulty
	{
		get
		{
			return difficulty;
		}
		set
		{
			difficulty = value;
            Events.Raise(new DifficultyChangeEvent() { Difficulty = value });
		}
	}

	private bool useMicrophone = false;

	public bool UseMicrophone
	{
		get
		{
			return useMicrophone;
		}
		set
		{
			useMicrophone = value;
            Events.Raise(new UseMicrophoneChangeEvent() { UseMicrophone = value });
		}
	}
    public string SelectedMicrophone;

	private float microphoneSensitivity;

	/// <summary>
	/// If the JSON lacks this value, Json.NET populates 0.4 through the setter; GetDefault sets
	/// 0.65 instead.
	/// </summary>
	[DefaultValue(0.4f)]
	[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
	public float MicrophoneSensitivity
	{
		get
		{
			return microphoneSensitivity;
		}
		set
		{
			microphoneSensitivity = value;
            Events.Raise(new MicrophoneSensitivityChangeEvent() { MicrophoneSensitivity = value });
		}
	}

	public string Instrument { get; set; }
    
	//
    // First time flags
    //
    public bool IsFirstTime = false;
    public bool IsFirstTimeDrum = false;
    public bool IsFirstTimeRhythm = false;
    public bool IsFirstTimeMath = false;
    public bool IsFirstTimeChoice = false;

	//
    // Level and SubLevel
    //
    private int level;
    private int subLevel;
    public bool JustLeveledUp = false;

    public int Level
    {
        get
        {
            return level;
        }
        set
        {
            level = value;
        }
    }
    public int SubLevel
    {
        get
        {
            return subLevel;
        }
        set
        {
            subLevel = value;
        }
    }

    //
    // Volume definitions
    //

    private float masterVolume;
	private float metronomeVolume;
	private float instrumentsVolume;
	private float backingTrackVolume;
	private float ambienceVolume;
	private float rhythmiacsVolume;

	private bool restsHaveVoices;

	/// <summary>
	/// A missing value loads as 1, and each set also changes the global AudioListener volume.
	/// </summary>
	[DefaultValue(1f)]
	[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
	public float MasterVolume // Makes sense to save this one, since applies across all the app, and Volume is saved anyway
	{
		get
		{
			return masterVolume;
		}
		set
		{
			masterVolume = value;

			AudioListener.volume = value * BaseProgramVolume; //program sounds are not that loud, hence the adjust
		}
	}
	public float MetronomeVolume
	{
		get
		{
			return metronomeVolume;
		}
		set { metronomeVolume = value; }
	}
	public float InstrumentsVolume
	{
		get
		{
			return instrumentsVolume;
		}
		set { instrumentsVolume = value; }
	}
	public float BackingTrackVolume
	{
		get
		{
			return backingTrackVolume;
		}
		set { backingTrackVolume = value; }
	}
	public float AmbienceVolume
	{
		get
		{
			return ambienceVolume;
		}
		set
		{
			ambienceVolume = value;
			Events.Raise(new AmbienceVolumeChangeEvent() { Volume = value });
		}
	}
	public float RhythmiacsVolume
	{
		get
		{
			return rhythmiacsVolume;
		}
		set { rhythmiacsVolume = value; }
	}

	public bool RestsHaveVoices
	{
		get
		{
			return restsHaveVoices;
		}
		set { restsHaveVoices = value; }
	}

	//
    // Extraneous stuff
    //
    private Dictionary<string, ExerciseScore> scores = new Dictionary<string, ExerciseScore>();

	/// <summary>
	/// Returns null for an unknown ID; an entry of another subtype makes the cast throw
	/// InvalidCastException.
	/// </summary>
	public T GetScore<T>(string id) where T : ExerciseScore
	{
		ExerciseScore score;
		if (!scores.TryGetValue(id, out score))
		{
			return null;
		}

		return (T)score;
	}

	/// <summary>
	/// Chooses the subtype from the game type; any GameType not listed throws.
	/// </summary>
	public ExerciseScore GetScore(string exerciseID, GameType gameType)
	{
		switch(gameType)
		{
			case GameType.Drum:
				return GetScore<DrumExerciseScore>(exerciseID);

			case GameType.Rhythm:
				return GetScore<RhythmExerciseScore>(exerciseID);

			case GameType.Choice:
				return GetScore<ChoiceExerciseScore>(exerciseID);

			case GameType.Math:
				return GetScore<MathExerciseScore>(exerciseID);

			case GameType.Rain:
				return GetScore<RainExerciseScore>(exerciseID);

			case GameType.Puzzle:
				return GetScore<PuzzleExerciseScore>(exerciseID);

			default:
				throw new Exception($"Unknown {gameType.GetType()} {gameType}");
		}
	}

	public void SetScore(string id, ExerciseScore score)
	{
		scores[id] = score;
	}

	/// <summary>
	/// Returns the live dictionary, so edits through it change this profile's scores.
	/// </summary>
	public Dictionary<string, ExerciseScore> GetAllScores()
	{
		return scores;
	}

	/// <summary>
	/// Replaces rather than empties the dictionary, so a reference taken earlier from GetAllScores
	/// keeps the old entries. Nothing is written to disk until SaveScores.
	/// </summary>
	public void ClearScores()
	{
		scores = new Dictionary<string, ExerciseScore>();
	}

	/// <summary>
	/// Reads the active profile's score file and reverses the Xor with the key from ProtectedData.
	/// It then deserializes with TypeNameHandling.Auto so each entry returns as its saved subtype.
	/// Any failure, such as a missing file, returns false and keeps the current scores.
	/// </summary>
	public bool LoadScores()
	{
		try
		{
			var jsonConfig = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

			var json = UnifiedIO.File.ReadText("Users/" + Active.Name + "/Scores/main.json");
			json = Obfuscation.Xor(json, Obfuscation.ImproveString(ProtectedData.GetScoresXorKey(), -2));
			scores = JsonConvert.DeserializeObject<Dictionary<string, ExerciseScore>>(json, jsonConfig);
			return true;
		}
		catch { return false; }
	}

	/// <summary>
	/// Mirrors LoadScores: it serializes with type names, applies the same Xor key and creates the
	/// folder before writing. Any exception gives false.
	/// </summary>
	public bool SaveScores()
	{
		try
		{
			var jsonConfig = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

			var json = JsonConvert.SerializeObject(scores, Formatting.Indented, jsonConfig);
			json = Obfuscation.Xor(json, Obfuscation.ImproveString(ProtectedData.GetScoresXorKey(), -2));

			UnifiedIO.Directory.Create("Users/" + Active.Name + "/Scores");
			UnifiedIO.File.WriteText("Users/" + Active.Name + "/Scores/main.json", json);
			return true;
		}
		catch { return false; }
	}

	/// <summary>
	/// Writes a default profile on first run, then loads it as Active.
	/// </summary>
	public static void Initialize()
	{
		if(!Exists("default"))
		{
			GetDefault().Save();
		}

		Load("default");
	}

	/// <summary>
	/// The initializer runs the setters in order, so building a default also loads English UK
	/// language data and raises events before SetDefaultOptions fills the rest.
	/// </summary>
	public static UserProfile GetDefault()
	{
		UserProfile profile = new UserProfile()
		{
			Name = "default",
			Language = LanguageZone.english_UK,
			Difficulty = Difficulty.Normal,
			Instrument = "Djembe",
			IsFirstTime = true,
			IsFirstTimeDrum = true,
			IsFirstTimeRhythm = true,
			IsFirstTimeMath = true,
			IsFirstTimeChoice = true,
			Level = 1,
			SubLevel = 0,
			JustLeveledUp = true
		};

		profile.SetDefaultOptions();

		return profile;
	}

	public void SetDefaultOptions()
	{
		SoundDelay = 0.0f;
		SoundDelay2 = -0.12f;
		MicrophoneSensitivity = 0.65f;
		UseMicrophone = false;
		MasterVolume = 1;
		MetronomeVolume = 0.5f;
		InstrumentsVolume = 0.5f;
		BackingTrackVolume = 0.5f;
		AmbienceVolume = 0.5f;
		RhythmiacsVolume = 0.5f;
		RestsHaveVoices = true;
	}

	//
	// Serialization data
	//

	public static bool Exists(string username)
	{
		return UnifiedIO.File.Exists($"Users/{username}/profile.json");
	}

	/// <summary>
	/// Only folders holding a profile.json count, and with no Users folder the result is empty.
	/// </summary>
	public static string[] GetUsernames()
	{
		return UnifiedIO.Directory.Exists("Users") ? UnifiedIO.Directory.GetDirectories("Users").Where(name => UnifiedIO.File.Exists($"Users/{name}/profile.json")).ToArray() : new string[] { };
	}

	/// <summary>
	/// Returns null when the name exists or the save fails. Otherwise the profile is on disk but
	/// does not become Active.
	/// </summary>
	public static UserProfile Create(string username, LanguageZone languageZone)
	{
		// We don't want to create a user with an existing profile
		if (Exists(username))
		{
			return null;
		}

		UserProfile profile = GetDefault();
		profile.Name = username;
		profile.Language = languageZone;

		// The "desbloqueartudo!" profile has all the level ups activated
		if (username == HackzUserName)
		{
			profile.Level = 9;
			profile.SubLevel = 0;
			profile.JustLeveledUp = false;
			profile.IsFirstTime = false;
			profile.IsFirstTimeDrum = false;
			profile.IsFirstTimeRhythm = false;
			profile.IsFirstTimeMath = false;
			profile.IsFirstTimeChoice = false;
			profile.difficulty = Difficulty.Hard;
		}

		return profile.Save() ? profile : null;
	}

	/// <summary>
	/// Removes the whole user folder, scores included; returns false when no profile.json exists.
	/// </summary>
	public static bool Delete(string username)
	{
		if (!Exists(username))
		{
			return false;
		}

		UnifiedIO.Directory.Delete("Users/" + username);

		return true;
	}

	/// <summary>
	/// On a read or parse error, Active becomes an unsaved default and the method returns false. It
	/// then writes no last_user.txt and raises no ProfileLoadEvent.
	/// </summary>
	public static bool Load(string username)
	{
		// try to deserialize new-gen
		try
		{
			Active = JsonConvert.DeserializeObject<UserProfile>(UnifiedIO.File.ReadText("Users/" + username + "/profile.json"), new StringEnumConverter());
		}
		catch (Exception e)
		{
            Debug.LogException(e);

            // If we somehow got here, we are in trouble. Let's create a new user for the next load.
            Active = GetDefault();
            return false;
		}

		// Add conversions from older profiles
		if (Active.ProgramVersion < 21600) // When music-tonalities volumes have been merged with instrument volumes
		{
			Active.MetronomeVolume = Active.MetronomeVolume * 0.5f;
			Active.InstrumentsVolume = Active.InstrumentsVolume * 0.5f;
			Active.BackingTrackVolume = Active.BackingTrackVolume * 0.5f;
			Active.AmbienceVolume = Active.AmbienceVolume * 0.5f;
			Active.RhythmiacsVolume = Active.RhythmiacsVolume * 0.5f;

			if (!string.IsNullOrEmpty(Active.LanguageAsString))
			{
				// Matching ignores case, so "EN-GB" maps like "en-gb"; any unlisted tag falls back
				// to English UK.
				switch (Active.LanguageAsString.ToLower())
				{
					case "en":
					case "en-gb":
						Active.Language = LanguageZone.english_UK;
						break;
					case "pt":
					case "pt-pt":
						Active.Language = LanguageZone.portuguese;
						break;
					case "de":
					case "de-de":
						Active.Language = LanguageZone.german;
						break;
					case "es":
					case "es-es":
						Active.Language = LanguageZone.spanish;
						break;
					default:
						Active.Language = LanguageZone.english_UK;
						break;
				}
			}
		}

		UnifiedIO.Directory.Create("Internal");
		UnifiedIO.File.WriteText("Internal/last_user.txt", username);

		// Runs after Active is set because LoadScores builds its path from Active.Name. Its result
		// is ignored, so a missing score file leaves the scores empty.
		Active.LoadScores();

		Events.Raise(new ProfileLoadEvent());

		return true;
	}

	/// <summary>
	/// Returns false when no name is recorded or when loading that name fails.
	/// </summary>
	public static bool LoadLastUser()
	{
		if (UnifiedIO.File.Exists("Internal/last_user.txt"))
		{
			string username = UnifiedIO.File.ReadText("Internal/last_user.txt");
			if (username != null)
			{
				return Load(username);
			}
		}

		return false;
	}

	/// <summary>
	/// Loads the first name GetUsernames returns, or returns false when there is none.
	/// </summary>
	public static bool LoadAnyUser()
	{
		var usernames = GetUsernames();
		return usernames.Length > 0 && Load(usernames[0]);
	}

	/// <summary>
	/// Stamps the version before serializing. Only profile.json is written, so scores need a
	/// separate SaveScores call.
	/// </summary>
	public bool Save()
	{
		try
		{
			ProgramVersion = 21901;

			var json = JsonConvert.SerializeObject(this, Formatting.Indented, new StringEnumConverter());
			UnifiedIO.Directory.Create($"Users/{Name}");
			UnifiedIO.File.WriteText($"Users/{Name}/profile.json", json);

			Events.Raise(new ProfileSaveEvent());

			return true;
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);

			return false;
		}
	}

	/// <summary>
	/// Unlike GetUsernames, this also counts folders holding only profile.xml, which Load does not
	/// read.
	/// </summary>
	public static string[] ListUsers()
	{
		string[] names;
		if (UnifiedIO.Directory.Exists("Users"))
		{
			names = UnifiedIO.Directory.GetDirectories("Users");
			names = names.Where(ProfileExists).ToArray();
		}
		else
		{
			names = new string[] { };
		}

		return names;
	}

	private static bool ProfileExists(string username)
	{
		return UnifiedIO.File.Exists($"Users/{username}/profile.xml") || UnifiedIO.File.Exists($"Users/{username}/profile.json");
	}
}

public class ExerciseScore
{
	public float Value;

	/// <summary>
	/// A missing Time loads as -1.
	/// </summary>
	[DefaultValue(-1)]
	[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
	public float Time;
}

public class DrumExerciseScore : ExerciseScore
{
	public int Hits;
	public int MaxHits;
	public int Misses;
	public int Ignored;
}

public class RhythmExerciseScore : ExerciseScore
{
	public int Hits;
	public int MaxHits;
	public int Misses;
	public int Ignored;
}

public class ChoiceExerciseScore : ExerciseScore
{
	public int Correct;
	public int Total;
}

public class MathExerciseScore : ExerciseScore
{
	/// <summary>
	/// A missing Correct loads as -1, while a missing Total stays 0.
	/// </summary>
	[DefaultValue(-1)]
	[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
	public int Correct;

	public int Total;
}

public class PuzzleExerciseScore : ExerciseScore { }

public class RainExerciseScore : ExerciseScore { }

/// <summary>
/// These two carry nothing and are raised after a successful Load and Save; the others carry the
/// new value from the matching setter.
/// </summary>
public class ProfileLoadEvent { }
public class ProfileSaveEvent { }
public class VolumeChangeEvent { public float Volume; }
public class AmbienceVolumeChangeEvent : VolumeChangeEvent { }
public class SoundDelayChangeEvent { public float SoundDelay; }
public class DifficultyChangeEvent { public Difficulty Difficulty; }
public class UseMicrophoneChangeEvent { public bool UseMicrophone; }
public class MicrophoneSensitivityChangeEvent { public float MicrophoneSensitivity; }
