/*
 * Runs an exercise as a tutorial by replaying simulated pointer input on whatever lies under an
 * animated pointer. Awake forces Easy difficulty and keeps the player's own, which retry and
 * tutorial end write back. Simulated down and up events start and end a press; while pressed,
 * Update drags both the UI object and the physics collider found at press time. Ending the
 * tutorial clears the first-time flag for the game type, saves, switches tutorial mode off and
 * reloads the scene.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Controls the tutorial of the current exercise. It wakes before the scene's other scripts, so the
/// difficulty that its Awake sets is read by the game when it starts, not raised into it before.
/// </summary>
[DefaultExecutionOrder(-100)]
public class TutorialController : MonoBehaviour
{
    public MetronomeController MetronomeController;
    public InstrumentController InstrumentController;
    public GameObject[] ObjectsToDisable;
    public Animator Animator;
    public RectTransform Pointer;
    public Image Checkmark;
    public Camera ViewCamera;
    /// <summary>
    /// Skipped by both raycasts, so whatever lies beneath it receives the simulated input.
    /// </summary>
    public GameObject ClickBlocker;
    public float DelayAfterTutorialCompleted = 1;

    /// <summary>
    /// Captured at simulated pointer down and kept until pointer up, so drag and release reach what
    /// was pressed even after the pointer moves off it.
    /// </summary>
    private GameObject pressedObject;
    private GameObject hoveredObject;
    private Collider pressedCollider;
    private bool isPressed;
    /// <summary>
    /// The player's chosen difficulty while the tutorial forces Easy, held so it can be written
    /// back.
    /// </summary>
    private Difficulty lastUserDifficulty;

    // Messages sent to colliders on simulated input.
    private const string downMethod = "OnBeginDrag";
    private const string dragMethod = "OnDrag";
    private const string upMethod = "OnEndDrag";

    private void Awake()
    {
        // Outside tutorial mode the object switches itself off and none of the setup below runs,
        // listeners included.
        if (!Overlord.IsTutorial)
        {
            gameObject.SetActive(false);
            return;
        }

        // We start listening to these events right away
        Events.AddListener<SimulatedPointerDownEvent>(onSimulatePointerDown);
        Events.AddListener<SimulatedPointerUpEvent>(onSimulatePointerUp);

        lastUserDifficulty = UserProfile.Active.Difficulty;
        UserProfile.Active.Difficulty = Difficulty.Easy;

        if (InstrumentController != null)
        {
            InstrumentController.ForceFirstInstrument();

            // Temporarily disables the instrument 
            // keymapping to avoid accidents.
            ButtonAddons[] additions = InstrumentController.GetComponentsInChildren<ButtonAddons>();
            foreach (ButtonAddons add in additions)
                add.EnableKeyMapping = false;
        }

        foreach (GameObject go in ObjectsToDisable)
            go.SetActive(false);
    }

    private void OnDestroy()
    {
        // activeSelf is false when Awake switched the object off before registering anything, so
        // there is nothing to remove then.
        if (!gameObject.activeSelf)
            return;

        Events.RemoveListener<SimulatedPointerDownEvent>(onSimulatePointerDown);
        Events.RemoveListener<SimulatedPointerUpEvent>(onSimulatePointerUp);
    }

    private IEnumerator Start()
    {
        // The checkmark starts invisible; once the clip playing on Animator layer 0 has run its
        // length, it fades in for half a second, holds one second and fades out.
        Checkmark.SetAlpha(0);

        AnimationClip animClip = Animator.GetCurrentAnimatorClipInfo(0)[0].clip;
        yield return new WaitForSeconds(animClip.length);

        DOTween.Sequence()
            .Append(Checkmark.DOFade(1, 0.5f))
            .AppendInterval(1)
            .Append(Checkmark.DOFade(0, 0.5f));
    }

    private void Update()
    {
        PointerEventData pointer = getPointerEvent();
        GameObject overObj = getObjectUnderPointer(pointer);

        // Exit goes to the previous target only when the pointer has left it, while enter is sent
        // to the current target on every frame.
        bool hasChangedHoveredObject = hoveredObject != null && (overObj == null || overObj != hoveredObject);
        if (hasChangedHoveredObject)
            ExecuteEvents.Execute(hoveredObject, pointer, ExecuteEvents.pointerExitHandler);
        if (overObj != null)
            ExecuteEvents.Execute(overObj, pointer, ExecuteEvents.pointerEnterHandler);
        hoveredObject = overObj;

        // Each frame of a press sends drag through the event system and an OnDrag message to the
        // collider's object.
        if (isPressed)
        {
            if (pressedObject != null)
                ExecuteEvents.Execute(pressedObject, pointer, ExecuteEvents.dragHandler);
            if (pressedCollider != null)
                pressedCollider.gameObject.SendMessage(dragMethod, SendMessageOptions.DontRequireReceiver);
        }
    }

    private PointerEventData getPointerEvent()
    {
        return new PointerEventData(EventSystem.current)
        {
            position = ViewCamera.WorldToScreenPoint(Pointer.position)
        };
    }

    private GameObject getObjectUnderPointer(PointerEventData pointer)
    {
        var intermediaryObjects = new System.Collections.Generic.List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, intermediaryObjects);

        // A single hit or none gives null, so one lone hit counts as nothing;
        // EventSystem.RaycastAll sorts results front to back, so with hits [ClickBlocker, Button]
        // the Button is returned.
        if (intermediaryObjects.Count <= 1)
            return null;

        foreach (RaycastResult result in intermediaryObjects)
        {
            if (result.gameObject != ClickBlocker)
                return result.gameObject;
        }

        return null;
    }

    private Collider getColliderUnderPointer()
    {
        // Casts from Pointer's world position along world +Z for up to 10000 units, finding 3D
        // colliders, not UI.
        RaycastHit[] hits = Physics.RaycastAll(Pointer.position, Vector3.forward, 10000f);

        if (hits.Length == 0)
            return null;

        // The hits come in no set order, so the nearest is looked at first.
        System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        foreach (RaycastHit result in hits)
        {
            if (result.collider.gameObject != ClickBlocker)
                return result.collider;
        }

        return null;
    }

    private void onSimulatePointerDown(SimulatedPointerDownEvent ev)
    {
        isPressed = true;
        PointerEventData pointer = getPointerEvent();
        pressedObject = getObjectUnderPointer(pointer);

        if (pressedObject != null)
        {
            ExecuteEvents.Execute(pressedObject, pointer, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(pressedObject, pointer, ExecuteEvents.beginDragHandler);
        }

        // UI and physics are looked up independently, so one press can reach both a UI object and
        // a collider.
        pressedCollider = getColliderUnderPointer();

        if (pressedCollider != null)
            pressedCollider.gameObject.SendMessage(downMethod, SendMessageOptions.DontRequireReceiver);
    }

    private void onSimulatePointerUp(SimulatedPointerUpEvent ev)
    {
        isPressed = false;
        PointerEventData pointer = getPointerEvent();

        if (pressedObject != null)
        {
            ExecuteEvents.Execute(pressedObject, pointer, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(pressedObject, pointer, ExecuteEvents.endDragHandler);

            pressedObject = null;
        }

        if (pressedCollider != null)
        {
            pressedCollider.gameObject.SendMessage(upMethod, SendMessageOptions.DontRequireReceiver);
            pressedCollider = null;
        }
    }

    public void EndTutorial()
    {
        StartCoroutine(endTutorialAfterDelay());
    }

    private IEnumerator endTutorialAfterDelay()
    {
        yield return new WaitForSeconds(DelayAfterTutorialCompleted);

        InformationDialog.Create(Language.Get("tutorial-complete"), null, () =>
        {
            endTutorial();
        });
    }

    public void OnRetryButtonClick()
    {
        // Tutorial mode stays on, so the reloaded scene runs the tutorial again; restoring first
        // makes that Awake store the real difficulty rather than Easy.
        UserProfile.Active.Difficulty = lastUserDifficulty;
        SceneLoader.LoadScene(SceneManager.GetActiveScene().name, false, 0.15f, 0.4f);
    }

    public void OnSkipButtonClick()
    {
        endTutorial();
    }

    private void saveUserProfile()
    {
        UserProfile.Active.Difficulty = lastUserDifficulty;

        // Only Drum, Rhythm, Choice and Math have a first-time flag cleared; Rain and Puzzle just
        // save.
        switch (Overlord.CurrentExercise.GameType)
        {
            case GameType.Drum:
                if (UserProfile.Active.IsFirstTimeDrum)
                    UserProfile.Active.IsFirstTimeDrum = false;
                break;
            case GameType.Rhythm:
                if (UserProfile.Active.IsFirstTimeRhythm)
                    UserProfile.Active.IsFirstTimeRhythm = false;
                break;
            case GameType.Choice:
                if (UserProfile.Active.IsFirstTimeChoice)
                    UserProfile.Active.IsFirstTimeChoice = false;
                break;
            case GameType.Math:
                if (UserProfile.Active.IsFirstTimeMath)
                    UserProfile.Active.IsFirstTimeMath = false;
                break;
        }
        UserProfile.Active.Save();
    }

    private void endTutorial()
    {
        saveUserProfile();
        // Switched off before the reload, so the same scene comes back as the regular exercise and
        // this component disables itself in Awake.
        Overlord.IsTutorial = false;
        SceneLoader.LoadScene(SceneManager.GetActiveScene().name, false, 0.15f, 0.4f);
    }
}
