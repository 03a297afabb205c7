/*
 * Keeps the list of instruments unlocked up to the player's level and lets the player cycle
 * through it, loading each instrument's up and down sprites and its sound from Resources and
 * saving the choice to the active profile. Press plays that sound and raises a press event, and
 * Release raises a release event; both pass IsArtificialPress along. Awake subscribes to pause and
 * show/hide events and builds the list before picking the starting instrument, and OnDestroy
 * removes both listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Logic;

public class InstrumentController : MonoBehaviour
{
	public GameObject ButtonObject;
	public GameObject NextInstrumentButton;
	public GameObject PreviousInstrumentButton;
	public GameObject LargeInvisibleButton;

	[SerializeField]
	private AudioClip audioClip;

	/// <summary>
	/// Copied into every press and release event so listeners can tell these presses apart from the
	/// player's.
	/// </summary>
	public bool IsArtificialPress;

	/// <summary>
	/// Position in unlockedNames of the instrument shown now.
	/// </summary>
	private int currentIndex;

	//So we can skip recreating the list from zero every time the level up
	private List<string> unlockedNames;

	void Awake()
	{
		Events.AddListener<PauseGameEvent>(onPauseGame);
		Events.AddListener<SetActiveObjectsEvent>(onDisplayObjects);
		SetupUnlockedNames();
		//Clamp it in case the user has more instruments unlocked than the actual levels have (so we've unlocked the next instrument too early, but maybe the user was given a premium instrument cosmetic)
		currentIndex = unlockedNames.IndexOf(UserProfile.Active.Instrument);
		// IndexOf gives -1 when the saved instrument is not in the list, and the clamp turns that
		// into 0, the first unlocked instrument.
		currentIndex = Mathf.Clamp(currentIndex, 0, unlockedNames.Count);
		// save is false so that setting up the view does not write the profile.
		setCurrentInstrument(save: false);
	}

	void OnDestroy()
	{
		Events.RemoveListener<PauseGameEvent>(onPauseGame);
		Events.RemoveListener<SetActiveObjectsEvent>(onDisplayObjects);
	}

	void SetupUnlockedNames()
	{
		// The list is built only once per object, so a level change after this keeps the earlier
		// list.
		if(unlockedNames != null)
			return;
		
		unlockedNames = new List<string>();
		
		// Each unlock-order entry adds a group of names, one group per level reached, e.g. level 3
		// adds groups 0, 1 and 2.
		for (int i = 0; i < UserProfile.Active.Level && i < InstrumentsDatabase.UnlockOrder.Count; i++) 
			unlockedNames.AddRange(InstrumentsDatabase.UnlockOrder[i]);
	}

	public void ForceFirstInstrument()
	{
		currentIndex = 0;
		SetupUnlockedNames();
		setCurrentInstrument(save: false);
	}

	void onPauseGame(PauseGameEvent ev)
	{
		// The large button is usable only while the game is not paused.
		LargeInvisibleButton.SetActive(!ev.paused);
		animateChangeButtons(ev.paused);
	}

	public void Press()
	{
		playInstrumentSound();
		Events.Raise(new InstrumentPressEvent{ IsArtificial = IsArtificialPress });
	}

	public void Release()
	{
		Events.Raise(new InstrumentReleaseEvent{ IsArtificial = IsArtificialPress });
	}

	public void NextInstrument()
	{
		// Wraps around, e.g. with 3 names index 2 goes to (2+1)%3 = 0.
		currentIndex = (currentIndex+1)%unlockedNames.Count;
		setCurrentInstrument();
	}

	public void PreviousInstrument()
	{
		// Adding Count first keeps the value non-negative, e.g. index 0 of 3 gives (0-1+3)%3 = 2.
		currentIndex = (currentIndex-1+unlockedNames.Count)%unlockedNames.Count;
		setCurrentInstrument();
	}

	private void setCurrentInstrument(bool save=true)
	{
		var currentName = unlockedNames[currentIndex];
		var sprite_up = Resources.Load<Sprite>("Instruments/Sprites/"+currentName+" Up");
		var sprite_down = Resources.Load<Sprite>("Instruments/Sprites/"+currentName+" Down");
		setSprites(sprite_up, sprite_down);
		var sound = Resources.Load<AudioClip>("Instruments/Sounds/"+currentName);
		setSound(sound);

		// Writes the profile only when the choice actually changed.
		if(save && currentName != UserProfile.Active.Instrument)
		{
			UserProfile.Active.Instrument = currentName;
			UserProfile.Active.Save();
		}
	}

	private void setSound(AudioClip clip)
	{
		audioClip = clip;
	}

	private void setSprites(Sprite up, Sprite down)
	{
		// Only the pressed sprite is set; the other states of the new SpriteState stay empty.
		var buttonState = new SpriteState { pressedSprite = down };
		ButtonObject.GetComponent<Button>().spriteState = buttonState;
		ButtonObject.GetComponent<Image>().sprite = up;
	}

	void animateChangeButtons(bool forward)
	{
		if(forward)
		{
			PopInGameObject.Pop(PreviousInstrumentButton);
			PopInGameObject.Pop(NextInstrumentButton);
		}
		else
		{
			PopInGameObject.UnPop(PreviousInstrumentButton);
			PopInGameObject.UnPop(NextInstrumentButton);
		}
	}

	void onDisplayObjects(SetActiveObjectsEvent ev)
	{
		if(gameObject.activeSelf != ev.Active)
			gameObject.SetActive(ev.Active);
	}

	private void playInstrumentSound()
	{
		// Outside the tutorial, microphone mode plays no instrument sound; the press event is
		// still raised by Press.
		if(!Overlord.IsTutorial && UserProfile.Active.UseMicrophone)
			return;
		
		SoundsPlayer.PlaySound(audioClip, UserProfile.Active.InstrumentsVolume);
	}
}
