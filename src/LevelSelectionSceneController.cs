using System;
using System.Collections.Generic;
using Logic;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the nine totems, centres the view on the current level, reopens the last exercise's
/// details and chains the unlock dialogs after a level up.
/// </summary>
public class LevelSelectionSceneController : MonoBehaviour
{
	[Header("Assets")]
	[SerializeField]
	private TotemObject totemPrefab;
	[SerializeField]
	private GameObject GlowPrefab;

	[Header("Objects")]
	[SerializeField]
	private Transform TotemParent;
	[SerializeField]
	private TotemDetailsScreen TotemDetails;
	[SerializeField]
	private Button templeOfInstrumentsButton;
	[SerializeField]
	private Button figureLibraryButton;
	[SerializeField]
	private GameObject MoreForwardIndicator;
	[SerializeField]
	private GameObject MoreBackwardIndicator;
	[SerializeField]
	private ScrollRect TotemsScrollRect;

	private List<TotemObject> totemObjects = new List<TotemObject>();

	/// <summary>
	/// Static so it survives scene reloads within one run; it is not saved to the profile.
	/// </summary>
	static bool hasUnlockedFigureLibrary = false;

	void Start()
	{
		if(UserProfile.Active.IsFirstTime)
		{
			UserProfile.Active.IsFirstTime = false;
			UserProfile.Active.Save();
		}

		var hasPremiumFeatures = Userdata.HasFeature(AppFeatures.FullGame);
		// The expiry notice is shown only once, and only to users who do not have the full game.
		if(!hasPremiumFeatures && !Userdata.LicenseDynamicData.HasShownLicenseExpiredMessage && Userdata.HasLicenseExpired())
		{
			var message = string.Format(Language.Get("key-checker/expired-on-date"), Userdata.License.ExpirationDate.Value.ToString("yyyy/MM/dd"));
			InformationDialog.Create(message);
			Userdata.LicenseDynamicData.HasShownLicenseExpiredMessage = true;
			Userdata.UpdateAppFeatures();
		}

		CreateTotems();
		// Nine totems exist, so levels above 9 centre on the last one.
		int totemToCenterView = Mathf.Min(UserProfile.Active.Level, Progress.NumberOfTotemsTotal);
		CenterViewOnTotem(totemToCenterView);
		if(Overlord.CurrentExercise != null)
		{
			// Details are reopened unless a level up just happened; the exception is a free user
			// who has just reached the first paid totem, as no unlock dialogs will follow for
			// them.
			var exerciseDidNotJustLevelUp = !UserProfile.Active.JustLeveledUp || (!hasPremiumFeatures && UserProfile.Active.Level == ProtectedData.GetLastFreeTotem()+1);
			if(exerciseDidNotJustLevelUp)
			{
				var totemNum = Overlord.CurrentExercise.TotemNum;
				var exerciseNum = Overlord.CurrentExercise.ExerciseNum;
				// totemObjects is filled in order 1..9, so index totemNum-1 belongs to that totem.
				var totemSprite = totemObjects[totemNum-1].TotemButton.image.sprite; //Get it from the button we just replaced rather that loading it, as that could throw Exceptions if it was the Extra Totem (as it's sprite contains ' (Extra)' at the end)
				TotemDetails.SetTotem(totemNum, totemSprite, exerciseNum);
			}
		}

		var hasUnlockedFigures_bool = false;
		if( (UserProfile.Active.Level == 1 && UserProfile.Active.SubLevel > 0) || UserProfile.Active.Level > 1 ) //If we're in the first totem we need the first exercise complete, otherwise we can assume that the normal idea (that views are unlocked in order) still holds
		{
			hasUnlockedFigures_bool = hasUnlockedFigureLibrary || UserProfile.Active.Level > 1  || UserProfile.Active.SubLevel > 1; //If we haven't unlocked it, but are still in the first exercise [i.e. totem=1 and exerciseNum=0], keep the button active so that we can view the unlock screens later
		}
		figureLibraryButton.gameObject.SetActive(hasUnlockedFigures_bool);
		templeOfInstrumentsButton.gameObject.SetActive(UserProfile.Active.Level > 1);

		// Free users past the last free totem get the purchase dialog instead of the unlock
		// dialogs; reloading the scene after it re-runs all of these checks.
		if(!hasPremiumFeatures && UserProfile.Active.Level >= ProtectedData.GetLastFreeTotem()+1)
		{
			FullGameFeaturesDialog.Create(()=>{
				SceneLoader.LoadScene(SceneManager.GetActiveScene().name);
			});
			return;
		}

		ShowUnlockScreens();
	}

	void CreateTotems()
	{
		var hasPremium = Userdata.HasFeature(AppFeatures.FullGame);

		// Always nine totems; a totem is unlocked only when reached and either premium or within
		// the free range.
		for (int i = 1; i <= 9; i++)
		{
			var totem = Instantiate(totemPrefab);
			totem.name = "Totem " + i;
			totem.transform.SetParent(TotemParent, false);
			totem.OnTotemClick += OnTotemClick;
			if(UserProfile.Active.Level >= i)
			{
				if(hasPremium || i <= ProtectedData.GetLastFreeTotem())
				{
					if(i > 8)
						totem.name += " (Extra)";
					
					SetupUnlockedTotem(totem, i);
					continue;
				}
			}

			SetupLockedTotem(totem, i);
		}
	}

	private void SetupUnlockedTotem(TotemObject totem, int totemNum)
	{
		totem.TotemID = totemNum;
		totem.Lock.gameObject.SetActive(false);
		totem.LevelText.text = RVUtils.ConvertToRomanNumeral(totemNum);
		totem.TotemButton.image.sprite = Resources.Load<Sprite>("Totems/Sprites/Totem " + totemNum);
		// Only the current level's totem glows; SetAsFirstSibling draws the glow behind the
		// button.
		if(totemNum == UserProfile.Active.Level)
		{
			var glow = Instantiate(GlowPrefab);
			glow.transform.SetParent(totem.transform, false);
			glow.transform.SetAsFirstSibling();
		}

		totemObjects.Add(totem);
	}

	private void SetupLockedTotem(TotemObject totem, int totemNum)
	{
		totem.TotemButton.image.sprite = Resources.Load<Sprite>("Totems/Sprites/Totem Locked");
		totem.LevelText.enabled = false;
		totem.Lock.gameObject.SetActive(true);
		totem.TotemButton.transition = Selectable.Transition.None;
		totem.TotemButton.interactable = false;
		totem.TotemButton.image.raycastTarget = false;

		totemObjects.Add(totem);
	}

	void CenterViewOnTotem(int totemNum)
	{
		var additionalPad = 0f; //Was used when trying to reduce the padding of each button, but having it large allows for some whitespace between the scrollRect border and the edges of the buttons

		//Start by resetting to the start
		TotemsScrollRect.horizontalNormalizedPosition = 0;

		//Works best to calculate on rects only, since positions in pixels would seem to scale differently than rects (meaning that getting the offset time twice would throw off the calculations)
		var totemRectTransform = (RectTransform)TotemParent.GetChild(totemNum-1);
		var scrollRect = (RectTransform)TotemsScrollRect.transform;

		var screenCenterX = scrollRect.position.x + scrollRect.rect.center.x;
		var totemStart = totemRectTransform.position.x;

		// Shifts the content by the gap between the totem's left edge and the scroll view's
		// centre.
		var offsetX = screenCenterX - totemStart;
		TotemsScrollRect.content.AddToPositionX(offsetX+additionalPad); //Move such that the totem button is centered
	}

	void ShowUnlockScreens()
	{
		if(!hasUnlockedFigureLibrary && UserProfile.Active.Level == 1 && UserProfile.Active.SubLevel == 1)
		{
			hasUnlockedFigureLibrary = true;
			figureLibraryButton.gameObject.SetActive(false);
			FigureLibraryUnlockedDialog.Create(()=>{
				figureLibraryButton.gameObject.SetActive(true);
			});
		}

		// Everything below runs only after a level up, and JustLeveledUp is cleared only once the
		// last dialog closes.
		if(!UserProfile.Active.JustLeveledUp)
			return;
		
		//I'm removing the Level display at 2, so we need to avoid hiding it when it wasn't shown. note it would be better if we could place it given the level, rather than setting active/inactive, but I don't have time to do it properly now
		if(UserProfile.Active.Level == 2)
			templeOfInstrumentsButton.gameObject.SetActive(false);


		// Each dialog receives displayNextDialog as its close callback, so they open one after
		// another in list order.
		var actions = new List<Action>();

		//Instead of trying to trace the length of each coroutine just create and execute dialogs on demand so we can chain them properly
		int currentDialog = 0;
		Action displayNextDialog = null;
		displayNextDialog = ()=>{
			// The first dialog is index 0 and is opened directly at the end, so the index is
			// incremented before each lookup.
			currentDialog++;
			if(currentDialog >= actions.Count)
			{
				UserProfile.Active.JustLeveledUp = false;
				UserProfile.Active.Save();
				return;
			}

			actions[currentDialog]();
		};

		if(UserProfile.Active.Level <= Progress.NumberOfTotemsTotal)
		{
			actions.Add(()=>{ TotemUnlockedDialog.Create(UserProfile.Active.Level, displayNextDialog); } );
		}

		if(UserProfile.Active.Level <= InstrumentsDatabase.UnlockOrder.Count)
		{
			// Unlock order is 0-based while levels start at 1, so level 2 shows the instruments at
			// index 1.
			foreach(var instrumentName in InstrumentsDatabase.UnlockOrder[UserProfile.Active.Level-1])
			{
				// A local copy makes each closure capture its own instrument name.
				string instrument_scoped = instrumentName;
				actions.Add(()=>{ InstrumentUnlockedDialog.Create(instrument_scoped, displayNextDialog); } );
			}
		}

		if(UserProfile.Active.Level == 2)
		{
			actions.Add(()=>{ InnerTempleUnlockedDialog.Create(()=>{
				templeOfInstrumentsButton.gameObject.SetActive(true);
				displayNextDialog();
			}); });
		}

		if(actions.Count > 0)
			actions[0]();
		else
			displayNextDialog();
	}

	void OnTotemClick(TotemObject totem)
	{
		var totemNum = totem.TotemID;
		var totemSprite = totem.TotemButton.image.sprite;
		TotemDetails.SetTotem(totemNum, totemSprite, exerciseNum: -1);
	}

	public void OnBackButtonClick()
	{
		Overlord.CurrentExercise = null;
		SceneLoader.LoadScene(SceneId.MainMenu);
	}	

	public void OnInstrumentButtonClick()
	{
		Overlord.CurrentExercise = null;
		SceneLoader.LoadScene(SceneId.InstrumentTuning);
	}

	public void OnFigureButtonClick()
	{
		FigureLibraryDialog.Create();
	}

	public void OnScrollRectValueChanged(Vector2 pos)
	{
		// At either end of the scroll only that end's indicator is hidden and the other shown;
		// anywhere in between both are shown.
		if(pos.x <= 0)
		{
			MoreBackwardIndicator.SetActive(false);
			MoreForwardIndicator.SetActive(true);
		}
		else if(pos.x >= 1)
		{
			MoreForwardIndicator.SetActive(false);
			MoreBackwardIndicator.SetActive(true);
		}
		else
		{
			if(!MoreForwardIndicator.activeSelf)
				MoreForwardIndicator.SetActive(true);
			if(!MoreBackwardIndicator.activeSelf)
				MoreBackwardIndicator.SetActive(true);
		}
	}
}
