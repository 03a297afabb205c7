/*
 * Unity components for a player-profile menu, link dialogs, and figure groups placed in canoe and
 * buoy slots. PlayerItem buttons raise events through Events, and PlayersMenuController listens
 * for them from Awake until OnDestroy. The controller rebuilds the whole list from UserProfile
 * usernames after every create or delete. Canoe numbers its FigureSlots, each slot holds one
 * FigureGroup as its Occupant, and slots and groups both derive positions from the group's first
 * and last figures.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class PlayerDeleteButtonClickEvent {
	public PlayerItem Player;
}
public class PlayerItem : MonoBehaviour {
	string name;
	/// <summary>
	/// The setter also writes the value to the first TextMeshProUGUI found among the children, so
	/// the label shown always matches the stored name.
	/// </summary>
	public string Name {
		get {
			return name;
		}
		set {
			name = value;
			GetComponentInChildren<TextMeshProUGUI>().text = value;
		}
	}

	/// <summary>
	/// The event carries this item, and the listener reads only its Name, so profiles are matched
	/// by name text.
	/// </summary>
	public void OnPlayerButtonClick() {
		Events.Raise(new PlayerButtonClickEvent { Player = this });
	}
	
	public void OnDeleteButtonClick() {
		Events.Raise(new PlayerDeleteButtonClickEvent { Player = this });
	}
}
public class PlayersMenuController : MonoBehaviour {
	// This is the game object that contains all scene controllers
	public GameObject SceneController;

	public Transform PlayersParent;
	public Button AddPlayerButton;
	public ScrollRect PlayersScrollRect;
	public InputContextComponent InputContext;

	GameObject playerPrefab;

	/// <summary>
	/// The prefab is loaded before PopulatePlayersList runs, because the list instantiates it. The
	/// listeners stay registered until OnDestroy, so the menu still handles these events while
	/// disabled.
	/// </summary>
	void Awake() {
		Events.AddListener<PlayerButtonClickEvent>(onPlayerButtonClick);
		Events.AddListener<PlayerDeleteButtonClickEvent>(onPlayerDeleteButtonClick);
		AddPlayerButton.onClick.AddListener(onAddPlayerButtonClick);
		playerPrefab = Resources.Load<GameObject>("Main Menu/Prefabs/Player Item");

		PopulatePlayersList();
	}

	void OnDestroy() {
		Events.RemoveListener<PlayerButtonClickEvent>(onPlayerButtonClick);
		Events.RemoveListener<PlayerDeleteButtonClickEvent>(onPlayerDeleteButtonClick);
		AddPlayerButton.onClick.RemoveListener(onAddPlayerButtonClick);
	}

	/// <summary>
	/// The input context follows the menu's enabled state.
	/// </summary>
	void OnEnable() {
		InputContext.Enable();
	}

	void OnDisable() {
		InputContext.Disable();
	}

	/// <summary>
	/// Rebuilds the list from scratch: all old items are destroyed, then one item is created per
	/// username. An empty username list leaves the parent empty.
	/// </summary>
	public void PopulatePlayersList() {
		PlayersParent.DestroyAllChildren();
		IList<string> profileNames = UserProfile.GetUsernames();

		foreach (var profileName in profileNames) {
			var playerItem = Instantiate(playerPrefab);
			// Passing false keeps the prefab's local layout values instead of preserving its world
			// position, and the scale is reset so the parent's scale doesn't shrink or stretch the
			// item.
			playerItem.transform.SetParent(PlayersParent, false);
			playerItem.transform.localScale = Vector3.one;
			playerItem.GetComponent<PlayerItem>().Name = profileName;
		}

		// Scroll to top
		PlayersScrollRect.verticalNormalizedPosition = 1;
	}

	void onPlayerButtonClick(PlayerButtonClickEvent ev) {
		// Close player menu
		Events.Raise(new MenuCloseEvent { Menu = gameObject });
		// Load profile. This returns before the profile list has been loaded. Everything will update when the profile list is loaded though.
		UserProfile.Load(ev.Player.Name);
	}

	void onPlayerDeleteButtonClick(PlayerDeleteButtonClickEvent ev) {
		// The active profile can't be deleted; the check compares names only.
		if (UserProfile.Active.Name != ev.Player.Name) {
			// The prompt is the localized question, a newline, then the name. Deletion runs only
			// from the confirm callback.
			ConfirmationDialog.Create(Language.Get("players-really-delete") + "\n" + ev.Player.Name, () => deletePlayer(ev.Player.Name));
		} else {
			InformationDialog.Create(Language.Get("players-delete-active"));
		}
	}

	void onAddPlayerButtonClick() {
		PlayerNameInputDialog.Create(Language.Get("players-insert-name"), name => {
			createPlayer(name);
		});
	}

	void createPlayer(string name) {
		// Rejects an empty name and a name equal to the localized "players-name" text.
		if (name == Language.Get("players-name") || name == "") {
			InformationDialog.Create(Language.Get("players-valid-name"));
			return;
		}

		// Order matters: the profile is created with the current language zone, the list is
		// rebuilt, then the new profile is loaded and the menu closes. An existing name only shows
		// a message.
		if (!UserProfile.Exists(name)) {
			UserProfile.Create(name, Language.CurrentZone);
			PopulatePlayersList();
			// Load profile
			UserProfile.Load(name);
			// Close player menu
			Events.Raise(new MenuCloseEvent { Menu = gameObject });
		} else {
			InformationDialog.Create(Language.Get("players-already-exists"));
		}
	}

	/// <summary>
	/// The list is rebuilt after deleting so the removed item disappears.
	/// </summary>
	void deletePlayer(string name) {
		UserProfile.Delete(name);
		PopulatePlayersList();
	}
}
public class WWWDialog : Dialog {
	[Header("WWW Dialog")]
	[SerializeField] Button app1Button = null;
	[SerializeField] Button app2Button = null;
	[SerializeField] Button partner1Button = null;
	[SerializeField] Button partner2Button = null;
	[SerializeField] Button extraButton = null;
	[SerializeField] Button social1Button = null;
	[SerializeField] Button social2Button = null;

	const string website = "https://www.music-apps.example";

	/// <summary>
	/// setup runs on each created dialog, wiring its buttons once; onExit is passed as both
	/// callbacks of the base Create.
	/// </summary>
	public static WWWDialog Create(Action onExit = null) {
		var dialog = Create<WWWDialog>("Dialogs/WWW Dialog", onExit, onExit);
		dialog.setup();
		return dialog;
	}

	void setup() {
		setButtonListenerToURL(app1Button, "https://www.music-apps.example/redirect/app-link/cornelius-composer");
		setButtonListenerToURL(app2Button, "https://www.music-apps.example/redirect/app-link/rhythmic-village");
		// Only this button's link depends on the active profile's language: German gets one
		// target, every other language the other.
		if (UserProfile.Active.Language == LanguageZone.german) {
			setButtonListenerToURL(partner1Button, "https://www.music-apps.example/redirect/app-link/publisher-de");
		} else {
			setButtonListenerToURL(partner1Button, "https://www.music-apps.example/redirect/app-link/publisher-en");
		}
		setButtonListenerToURL(partner2Button, "https://www.music-apps.example/redirect/app-link/partner");
		setButtonListenerToURL(extraButton, "https://www.music-apps.example/redirect/app-link/world-of-music-youtube");
		setButtonListenerToURL(social1Button, "https://www.music-apps.example/redirect/app-link/facebook");
		setButtonListenerToURL(social2Button, website);
	}

	/// <summary>
	/// Buttons left unassigned in the prefab are skipped. Listeners are added, not replaced, so
	/// calling setup twice on one dialog would open each link twice per click.
	/// </summary>
	void setButtonListenerToURL(Button button, string url) {
		if (button == null) {
			return;
		}

		button.onClick.AddListener(() => {
			Application.OpenURL(url);
		});
	}
}
public class WWWDialog_Chinese : Dialog {
	[Header("WWW Dialog")]
	[SerializeField] Button app1Button = null;
	[SerializeField] Button app2Button = null;
	[SerializeField] Button classplashButton = null;
	[SerializeField] Button extraButton = null;

	const string website = "https://www.music-apps.example";

	/// <summary>
	/// Same pattern as WWWDialog, with a different prefab and fewer buttons.
	/// </summary>
	public static WWWDialog_Chinese Create(Action onExit = null) {
		var dialog = Create<WWWDialog_Chinese>("Dialogs/WWW Dialog (Chinese)", onExit, onExit);
		dialog.setup();
		return dialog;
	}

	void setup() {
		setButtonListenerToURL(app1Button, "https://www.music-apps.example/redirect/app-link/cornelius-composer");
		setButtonListenerToURL(app2Button, "https://www.music-apps.example/redirect/app-link/flute-master");
		setButtonListenerToURL(classplashButton, website);
		setButtonListenerToURL(extraButton, "https://www.music-apps.example/redirect/app-link/world-of-music-china");
	}

	void setButtonListenerToURL(Button button, string url) {
		if (button == null) {
			return;
		}

		button.onClick.AddListener(() => {
			Application.OpenURL(url);
		});
	}
}
public class WWWMenuController : MonoBehaviour {

	public Image FluteMasterImage;
	public Image CorneliusImage;

	// Use this for initialization
	void Start () {
		// A sprite set in the inspector is kept; the resource is loaded only when none is
		// assigned.
		if (FluteMasterImage.sprite == null) {
			FluteMasterImage.sprite = Resources.Load<Sprite>("Main Menu/WWW/WWW Flute Master");
		}

		if (CorneliusImage.sprite == null) {
			CorneliusImage.sprite = Resources.Load < Sprite > ("Main Menu/WWW/WWW Cornelius Composer");
		}
	}
	
	public void CorneliusComposerClick() {
		Application.OpenURL("https://www.music-apps.example/corneliuscomposer");
	}

	public void FluteMasterClick() {
		Application.OpenURL("https://www.music-apps.example/flutemaster");
	}

	public void OnVisitClick() {
		Application.OpenURL("https://www.facebook.com/music-apps-example");
	}

	public void OnBrarolorClick() {
		Application.OpenURL("https://www.music-apps.example");
	}
}
public class Buoy : MonoBehaviour {
	public FigureSlot FigureSlot;
	public SpriteRenderer Renderer;
	public FloatAnimation FloatAnimation;
	public SortingGroup SortingGroup;
}
public class Canoe : MonoBehaviour {
	public SpriteRenderer ActualCanoe;
	public SpriteRenderer CanoeFront;
	public SpriteRenderer Wave;
	public Transform FigureSlotsParent;
	public SortingGroup SortingGroup;

	[NonSerialized]
	public FigureSlot[] FigureSlots;

	/// <summary>
	/// Index follows the order GetComponentsInChildren returns, which skips inactive slots by
	/// default, so an inactive slot keeps Index 0.
	/// </summary>
	void Awake() {
		FigureSlots = FigureSlotsParent.GetComponentsInChildren<FigureSlot>();
		for (int i = 0; i < FigureSlots.Length; i ++) {
			FigureSlots[i].Index = i;
		}
	}
}
public class DragObjectBeginDrag {
	public GameObject obj;
}
public class DragObjectDrag {
	public GameObject obj;
}
public class DragObjectEndDrag {
	public GameObject obj;
}
/// <summary>
/// Forwards Unity drag callbacks as events carrying only this gameObject; the pointer data is
/// dropped.
/// </summary>
public class DragObjectBehaviour : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	public void OnBeginDrag(PointerEventData eventData) {
		Events.Raise(new DragObjectBeginDrag { obj = gameObject });
	}
	
	public void OnDrag(PointerEventData eventData) {
		Events.Raise(new DragObjectDrag { obj = gameObject });
	}
	
	public void OnEndDrag(PointerEventData eventData) {
		Events.Raise(new DragObjectEndDrag { obj = gameObject });
	}
}
public class FigureGroup : MonoBehaviour {
	public Transform FiguresParent;
	public BoxCollider2D DragArea;

	// The figures this group contains. Tick figures and curved lines that have been removed via the Delete Button contain 0 Figures.
	public readonly List<LastingEventObject> Figures = new List<LastingEventObject>();

	public BeatSequence Sequence;

	/// <summary>
	/// Needs at least one figure. Example with optionsScale 1, first x 0, last x 3, no tails: left
	/// -1.4, width 6.4, bottom -1.6, height 2.58+1.6=4.18, offset (1.8, 0.49).
	/// </summary>
	public void ResizeDragArea(float optionsScale) {
		var firstPosition = Figures[0].transform.localPosition;
		var lastPosition = Figures.Last().transform.localPosition;

		// Ugly heuristic with magic values, but works well for the key images.
		float lengthMultiplier = HasTails() ? 1 : 0.6f;
		float left = firstPosition.x - optionsScale * 1.4f;
		float width = lastPosition.x + optionsScale * 2f - left;
		float bottom = optionsScale * -1.6f;
		float height = optionsScale * 4.3f * lengthMultiplier - bottom;
		DragArea.size = new Vector2(width, height);
		DragArea.offset = new Vector2(left + width / 2, bottom + height / 2);
	}

	/// <summary>
	/// x lies midway between the first and last figures' world positions; y and z come from the
	/// first figure.
	/// </summary>
	public Vector3 GetCenterOfHeads() {
		var firstPosition = Figures[0].transform.position;
		var lastPosition = Figures.Last().transform.position;

		var center = firstPosition;
		center.x = firstPosition.x + ((lastPosition.x - firstPosition.x) / 2f);
		return center;
	}

	/// <summary>
	/// A figure counts as having a tail only if it is a NoteObject whose Tail renderer is enabled
	/// and has a sprite.
	/// </summary>
	bool HasTails() {
		foreach (var item in Figures) {
			var noteObject = item as NoteObject;
			if (noteObject != null && noteObject.Tail.enabled && noteObject.Tail.sprite != null) {
				return true;
			}
		}
		return false;
	}
}
public class FigureSlot : MonoBehaviour {
	[Header("Inspector")]
	public Transform FigureGroupParent;
	public SortingGroup SortingGroup;
	public SpriteRenderer Highlight;
	public BoxCollider2D Collider;
	public bool IsBuoy;

	/// <summary>
	/// Set by Canoe.Awake from the slot's order under the canoe.
	/// </summary>
	[NonSerialized]
	public int Index;

	[NonSerialized]
	public int Size;

	public FigureGroup Occupant {
		get;
		private set;
	}

	/// <summary>
	/// Records the occupant but leaves the group's parent and position as they are, for callers
	/// that place it themselves.
	/// </summary>
	public void SetFiguresWithoutParenting(FigureGroup figureGroup) {
		Occupant = figureGroup;
	}

	/// <summary>
	/// Buoy slots put the group at the slot origin; boat slots shift it by half the group's span.
	/// </summary>
	public void SetFigures(FigureGroup figureGroup) {
		Occupant = figureGroup;
		figureGroup.transform.SetParent(FigureGroupParent);
		// Make sure the group is centered in the dragging slot
		figureGroup.transform.localPosition = IsBuoy ? Vector3.zero : GetPositionInBoatSlot(figureGroup);
	}

	/// <summary>
	/// Returns the previous occupant, or null if the slot was empty, and detaches it to the scene
	/// root.
	/// </summary>
	public FigureGroup RemoveFigures() {
		var figureGroup = Occupant;
		Occupant = null;
		if (figureGroup != null) {
			figureGroup.transform.parent = null;
		}
		return figureGroup;
	}

	/// <summary>
	/// Example: first figure at x 0, last at x 100 gives groupOffset 50, so the group sits at x
	/// -124.9.
	/// </summary>
	Vector3 GetPositionInBoatSlot(FigureGroup figureGroup) {
		var firstTransform = figureGroup.Figures[0].transform;
		float groupOffset = (figureGroup.Figures.Last().transform.localPosition.x - firstTransform.localPosition.x) / 2f;
		return new Vector3(-174.9f + groupOffset, 0, 0);
	}
}
public class FloatAnimation : MonoBehaviour {

	const float amplitude = 9.5f;
	const float cycleDuration = 2;

	Tween tween;

	/// <summary>
	/// The object starts at -amplitude and moves up 2×amplitude over half a cycle; yoyo looping
	/// brings it back, so one full bob takes cycleDuration. Auto-kill is off so the tween outlives
	/// Stop and can be resumed or repositioned.
	/// </summary>
	void Awake() {
		transform.SetLocalPositionY(-amplitude);
		tween = transform.DOBlendableLocalMoveBy(new Vector3(0, amplitude * 2, 0), cycleDuration / 2).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
		SetNormalizedTime(0);
	}

	public void Play() {
		tween.Play();
	}

	public void Stop() {
		tween.Pause();
	}

	/// <summary>
	/// Elapsed(true) counts all loops, so the value keeps growing: after 3 s it returns 1.5.
	/// </summary>
	public float GetNormalizedTime() {
		return tween.Elapsed(true) / cycleDuration;
	}

	/// <summary>
	/// Goto with andPlay true starts playback, even after Stop. Example: 0.5 seeks to 1 s, the top
	/// of the first rise.
	/// </summary>
	public void SetNormalizedTime(float normalizedTime) {
		tween.Goto(normalizedTime * cycleDuration, true);
	}
}
