/*
 * Shows, one at a time, the rhythm figures unlocked at the player's current level. Start builds
 * parallel lists of figure types and their lasting events and runs callNextSequence, which makes
 * each figure under a fresh parent in SequencesParent, brings it on screen, then shows its text
 * and the sound and next buttons. Note figures run in and play with a jump per note; rest figures
 * appear after a smoke puff. The next button runs note figures out before building the next one
 * and, after the last, returns to level selection. Rhythmiacs volume and voiced rests are forced
 * while the screen exists.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class UnlockedSequenceController : MonoBehaviour
{
    public GameObject TotemStatue;
    public ParticleSystem UnlockParticles;
    public Transform SequencesParent;
    public GameObject FigureDescriptionParent;
    public AudioClip SmokePuffSound;


    [SerializeField] private TextMeshProUGUI figureName;
    [SerializeField] private TextMeshProUGUI figureOtherName;
    [SerializeField] private TextMeshProUGUI figureTime;

    public GameObject NoteTimeFraction;

    public Button SoundButton;
    public Button NextButton;

    /// <summary>
    /// Index into both parallel lists; it starts at -1 and callNextSequence advances it before
    /// reading.
    /// </summary>
    private int indexSequence;

    private List<BeatSequenceType> sequencesUnlocked;
    private List<List<LastingEvent>> sequencesUnlockedEvents;
    /// <summary>
    /// Shared layout passed to every FigureCreator.Create call; callNextSequence moves
    /// initialPosition and spacing between figures, so each figure starts from whatever the
    /// previous steps left.
    /// </summary>
    private FigurizerOptions options;
    private NotesSoundPlayer notesPlayer;

    /// <summary>
    /// Gates the sound button; false while a figure arrives and while doJumpAndPlay plays.
    /// </summary>
    private bool canClick;

    private float savedRhythmiacsVolume;
    private bool savedRestsHaveVoices;

    private void Start()
    {
        // The coroutine started here first reaches notesPlayer only after its waits, by which time
        // the lines below have run.
        showUnlockedSequences();

        TotemStatue.SetActive(false);

        notesPlayer = NotesSoundPlayer.Initialize();
        notesPlayer.SetBpm(80);
        savedRhythmiacsVolume = UserProfile.Active.RhythmiacsVolume;
        savedRestsHaveVoices = UserProfile.Active.RestsHaveVoices;
        // The player's values are kept above and written back in OnDestroy.
        UserProfile.Active.RhythmiacsVolume = 1;
        UserProfile.Active.RestsHaveVoices = true;
    }

    void OnDestroy()
    {
        UserProfile.Active.RhythmiacsVolume = savedRhythmiacsVolume;
        UserProfile.Active.RestsHaveVoices = savedRestsHaveVoices;
    }

    private System.Collections.IEnumerator crossFade(Image img, float initialAlpha, float finalAlpha, float duration)
    {
        Color color = img.color;
        float timeElapsed = 0;

        // Elapsed time is clamped to duration, so the last step lands on finalAlpha; a fade from 0
        // to 0.8 over 1 s gives 0.4 at 0.5 s either way round, and if the image already has
        // finalAlpha nothing changes.
        while (color.a != finalAlpha)
        {
            timeElapsed = Mathf.Min(timeElapsed + Time.deltaTime, duration);

            if (initialAlpha < finalAlpha)
            {
                color.a = Mathf.Lerp(initialAlpha, finalAlpha, timeElapsed / duration);
            }
            else
            {
                color.a = Mathf.Lerp(finalAlpha, initialAlpha, (duration - timeElapsed) / duration);
            }

            img.color = color;

            yield return null;
        }
    }
    private void showUnlockedSequences()
    {
        StartCoroutine(crossFade(gameObject.GetComponent<Image>(), 0, 0.8f, 1));
        indexSequence = -1;
        transform.GetChild(0).gameObject.SetActive(true);

        // Throws for levels outside 1 to 9, before any figure is built.
        sequencesUnlocked = getUnlockedSequences(UserProfile.Active.Level);
        sequencesUnlockedEvents = new List<List<LastingEvent>>();

        foreach (var sequence in sequencesUnlocked)
        {

            var events = sequence.GetLastingEvents();
            sequencesUnlockedEvents.Add(events);
        }

        options = FigurizerOptions.GetDefaultOptions();
        options.noteDistanceMultiplier = 8;
        options.distancePowerValue = 2.0f;
        options.scale = 2;
        options.initialPosition = new Vector3(0, -5, -5);
        options.useShadow = true;
        options.repositionRests = true;


        StartCoroutine(callNextSequence());
    }

    private System.Collections.IEnumerator callNextSequence()
    {
        options.initialPosition.x = 0;
        FigureDescriptionParent.SetActive(false);
        canClick = false;
        indexSequence++;
        // OnNextButtonClick calls on only while a next index exists, so this stays in range.
        var lastingEvents = sequencesUnlockedEvents[indexSequence];

        // Level 7 first acts out a merge: an Eighth2 figure runs in, a Quarter1 figure drops onto
        // it from 25 units above, a smoke puff goes off, both are destroyed and the unlocked
        // figure is then built in place.
        if (UserProfile.Active.Level == 7)//eite1 quarter1 eighth1
        {

            //Eighth2 (two eighth notes)
            options.initialPosition.x += 30 + (sequencesUnlockedEvents[indexSequence].Count - 1);
            options.noteDistanceMultiplier = 10;
            var lastingEvents7_1 = BeatSequenceType.Eighth2.GetLastingEvents();
            List<LastingEventObject> eighth2Figures = createSequenceParents(indexSequence, lastingEvents7_1);

            StartCoroutine(callAnimationRun(eighth2Figures));
            yield return new WaitForSeconds(2);

            FigureCreator.ChangeFigureFeatures(eighth2Figures,
                (LastingEventObject obj, AnimatedNoteObject methods) =>
                {
                    methods.ToggleRunning(false);
                });

            //Quarter1
            options.initialPosition.y += 25;
            options.initialPosition.x = 2;
            options.initialPosition.z -= 3;
            options.noteDistanceMultiplier = 8;
            var lastingEvents7_2 = BeatSequenceType.Quarter1.GetLastingEvents();
            List<LastingEventObject> quarter1Figures = createSequenceParents(indexSequence, lastingEvents7_2);
            options.initialPosition.y -= 25;

            StartCoroutine(callAnimationRun(quarter1Figures));

            foreach (LastingEventObject eo in quarter1Figures)
            {
                // The 0.7 s drop of 25 units brings the quarter down to the eighths' height, with
                // the puff at 0.4 s.
                animateDownQuarter(eo.gameObject);
            }

            yield return new WaitForSeconds(0.4f);
            createSmokePuff();
            yield return new WaitForSeconds(0.5f);

            foreach (LastingEventObject eo in eighth2Figures)
            {
                // Each figure's parent is the group made by createSequenceParents, so this removes
                // the whole temporary group.
                Destroy(eo.transform.parent.gameObject);
            }
            foreach (LastingEventObject eo in quarter1Figures)
            {
                Destroy(eo.transform.parent.gameObject);
            }

            // With n events x = -((n - 1) * 2 * 1.1) - 3, so three events give -7.4.
            options.initialPosition.x = -((sequencesUnlockedEvents[indexSequence].Count - 1) * options.scale * 1.1f) - 3;
        }
        else if (lastingEvents[0].Type == MusicEventType.Note)
        {
            options.initialPosition.x += 30 + (sequencesUnlockedEvents[indexSequence].Count - 1);
        }
        else
        {
            // Rests are placed straight at the centre: two events give x = -2.2.
            options.initialPosition.x = -((sequencesUnlockedEvents[indexSequence].Count - 1) * options.scale * 1.1f);
        }

        List<LastingEventObject> figures;

        if (UserProfile.Active.Level != 7)
        {
            if (lastingEvents[0].Type == MusicEventType.Note)
            {
                figures = createSequenceParents(indexSequence, lastingEvents);
                StartCoroutine(callAnimationRun(figures));
            }
            else
            {
                // The rest figure is created half a second into the puff.
                createSmokePuff();
                yield return new WaitForSeconds(0.5f);
                figures = createSequenceParents(indexSequence, lastingEvents);
            }
        }
        else
        {
            figures = createSequenceParents(indexSequence, lastingEvents);
        }

        yield return new WaitForSeconds(2);

        canClick = true;
        SoundButton.gameObject.SetActive(true);
        NextButton.gameObject.SetActive(true);

        changeSequenceText(indexSequence);

        // Note figures stop their running pose once the run-in has had its two seconds.
        if (lastingEvents[0].Type == MusicEventType.Note)
        {
            FigureCreator.ChangeFigureFeatures(figures,
                (LastingEventObject obj, AnimatedNoteObject methods) =>
                {
                    methods.ToggleRunning(false);
                });
        }
        // Plays once automatically; later plays come from the sound button.
        animateAndPlayFigures();
    }

    private void animateRunNote(GameObject go, float posX)
    {
        go.transform.DOMoveX(posX, 2).SetRelative().SetEase(Ease.Linear);
    }

    private void animateRunOutNote(GameObject go, float posX)
    {
        // Accelerating exit over one second; its completion callback, not a timer, builds the next
        // figure.
        go.transform.DOMoveX(posX, 1).SetRelative().SetEase(Ease.InCirc).OnComplete(showNextSequence);
    }

    private void showNextSequence()
    {
        SequencesParent.DestroyAllChildren();
        StartCoroutine(callNextSequence());
    }

    private void animateDownQuarter(GameObject go)
    {
        go.transform.DOMoveY(-25, 0.7f).SetRelative().SetEase(Ease.InQuad);
    }

    private System.Collections.IEnumerator callAnimationRun(List<LastingEventObject> fig)
    {
        // The relative move takes the first figure from start x to -(n - 1) * 2.2, the same spot a
        // rest figure starts at: start 32 with 3 figures moves -36.4 and ends at -4.4.
        float finalPosition = -options.initialPosition.x - ((fig.Count - 1) * options.scale * 1.1f);

        yield return null;
        FigureCreator.ChangeFigureFeatures(fig,
            (LastingEventObject obj, AnimatedNoteObject methods) =>
            {
                methods.ToggleRunning(true);
                animateRunNote(obj.gameObject, finalPosition);
            });
        yield return new WaitForSeconds(2);
    }

    private List<LastingEventObject> createSequenceParents(int index, List<LastingEvent> lastingEvents)
    {
        // Each call makes a new parent named after index + 1 under SequencesParent and points
        // options.parent at it, so options stays tied to the latest group.
        var parent = new GameObject("Parent " + (index + 1)).transform;
        parent.parent = SequencesParent;
        options.parent = parent;

        List<LastingEventObject> sequenceFigures = new List<LastingEventObject>();
        FigureCreator.Create(sequenceFigures, lastingEvents, options);
        foreach (LastingEventObject fig in sequenceFigures)
        {
            fig.transform.parent = parent;
        }

        parent.SetLayerRecursively(LayerMask.NameToLayer("Main 1"));
        return sequenceFigures;
    }

    private void changeSequenceText(int index)
    {
        FigureDescriptionParent.SetActive(true);
        var sequenceType = sequencesUnlocked[index];
        figureName.text = sequenceType.GetSequenceName();
        figureOtherName.text = "(" + Language.Get("sequence-" + sequenceType) + ")";
        var length = sequenceType.GetLengthValue();

        // A length of 0.5 shows as "1" with NoteTimeFraction on; any other length is cut to an
        // int, so 2.0 shows "2".
        if (Mathf.Approximately(length, 0.5f))
        {
            figureTime.text = "1";
            NoteTimeFraction.SetActive(true);
        }
        else
        {
            figureTime.text = ((int)length).ToString();
            NoteTimeFraction.SetActive(false);
        }
    }

    public void OnNextButtonClick()
    {
        if (indexSequence < sequencesUnlockedEvents.Count - 1)
        {
            int outPos = -30;

            // If the next figure starts with a note, the current group runs out by -30 on x and
            // its tween's completion shows the next one; otherwise the next one is shown at once.
            if (sequencesUnlockedEvents[indexSequence + 1][0].Type == MusicEventType.Note)
            {
                if (sequencesUnlockedEvents[indexSequence][0].Type == MusicEventType.Note)
                {
                    foreach (AnimatedNoteObject anim in SequencesParent.GetChild(indexSequence).GetComponentsInChildren<AnimatedNoteObject>())
                    {
                        anim.ToggleRunning(true);
                    }
                }
                animateRunOutNote(SequencesParent.GetChild(0).gameObject, outPos);
            }
            else
            {
                showNextSequence();
            }

            // Hidden at once; callNextSequence shows them again two seconds after the next figure
            // is built.
            SoundButton.gameObject.SetActive(false);
            NextButton.gameObject.SetActive(false);
            FigureDescriptionParent.SetActive(false);
        }
        else
        {
            Overlord.CurrentExercise = null;
            SceneLoader.LoadScene(SceneId.LevelSelection, false, 0.15f, 0.4f);
        }
    }
    public void OnSoundButtonClick()
    {
        if (canClick)
        {
            animateAndPlayFigures();
        }
    }
    private void animateAndPlayFigures()
    {
        notesPlayer.ResetSequencer(new TimeSignatureEvent(0, 4, new BeatLength(BeatLengthType.Quarter)));

        // Note figures play note by note with jumps; for a rest figure only its first event is
        // played.
        if (sequencesUnlockedEvents[indexSequence][0].Type == MusicEventType.Note)
        {
            StartCoroutine(doJumpAndPlay());
        }
        else
        {
            notesPlayer.PlayNote(sequencesUnlockedEvents[indexSequence][0]);
        }
    }

    private System.Collections.IEnumerator doJumpAndPlay()
    {
        canClick = false;
        // Animators are paired with events by index, so there must be no more animated notes under
        // SequencesParent than the figure has events.
        AnimatedNoteObject[] noteAnimations = SequencesParent.GetComponentsInChildren<AnimatedNoteObject>();

        for (int i = 0; i < noteAnimations.Length; i++)
        {
            noteAnimations[i].DoJumpAnimation(false, false);
            notesPlayer.PlayNote(sequencesUnlockedEvents[indexSequence][i]);

            // Each wait is the event's length scaled by 60/80, matching the 80 BPM set in Start.
            yield return new WaitForSeconds(((sequencesUnlockedEvents[indexSequence][i].Length.Value) * 60) / 80);
        }
        yield return new WaitForSeconds(0.7f);
        canClick = true;
    }
    private List<BeatSequenceType> getUnlockedSequences(int level)
    {
        // Levels 1 to 9 each unlock a fixed list, level 9 repeating Eighth1 from level 8; any
        // other level throws.
        switch (level)
        {
            case 1:
                return new List<BeatSequenceType>()
                {
                    {BeatSequenceType.Quarter1},
                    {BeatSequenceType.QuarterRest1},
                    {BeatSequenceType.Half1},
                    {BeatSequenceType.HalfRest1},
                };
            case 2:
                return new List<BeatSequenceType>()
                {
                    {BeatSequenceType.Eighth2},
                };
            case 3:
                return new List<BeatSequenceType>()
                {
                    {BeatSequenceType.Sixteenth4},
                };
            case 4:
                return new List<BeatSequenceType>()
                {
                    {BeatSequenceType.Eighth1Sixteenth2},
                    {BeatSequenceType.Sixteenth2Eighth1},
                };
            case 5:
                return new List<BeatSequenceType>()
                {
                    {BeatSequenceType.TripletEighth3},
                };
            case 6:
                return new List<BeatSequenceType>()
                {
                    {BeatSequenceType.Whole1},
                    {BeatSequenceType.WholeRest1},
                };
            case 7:
                return new List<BeatSequenceType>()
                {
                    {BeatSequenceType.Eighth1Quarter1Eighth1},
                };
            case 8:
                return new List<BeatSequenceType>()
                {
                    {BeatSequenceType.Eighth1},
                    {BeatSequenceType.EighthRest1},
                };
            case 9:
                return new List<BeatSequenceType>()
                {
                    {BeatSequenceType.Eighth1},
                };
            default:
                throw new System.Exception($"Unknown level {level}.");
        }
    }

    private void createSmokePuff()
    {
        // Emits a burst of 60 particles at once and plays SmokePuffSound.
        UnlockParticles.Emit(60);

        SoundsPlayer.PlaySound(SmokePuffSound, 1.0f, 0, 1, false);
    }
}
