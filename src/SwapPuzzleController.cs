/*
 * Runs a 3x3 swap puzzle. It builds nine pieces, slices the current exercise's image across them,
 * scrambles their order and lets the player exchange pieces two at a time until the picture is
 * whole. Clicks arrive as events and go to onPuzzlePieceClicked, which selects a piece, deselects
 * it or starts a swap coroutine. After the animation, the swap updates scrambledPieces and calls
 * updateStatus. A solve starts the completion sequence: it locks input, lifts and shakes the board
 * with particles, then shows an unlock dialog or ends the exercise. Reset events stop every
 * coroutine, put the pieces back in their slots and reshuffle with animation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message raised by SwapPuzzlePiece when a piece is pressed; the controller uses PieceObject's
/// transform to know which piece was hit.
/// </summary>
public class PuzzlePieceClickedEvent
{
    public GameObject PieceObject;
}

public class SwapPuzzleController : MonoBehaviour
{
    [SerializeField] private GameObject PuzzlePiecePrefab;
    [SerializeField] private Transform PuzzlePiecesParent;

    [SerializeField] private AudioClip[] MovingStoneSounds;
    [SerializeField] private AudioClip SlidingDoorSound;

    [SerializeField] private Image ImagePreview;

    [SerializeField] private ScoreController scoreController;
    [SerializeField] private ParticleSystem BottomParticles;
    [SerializeField] private ParticleSystem LeftParticles;
    [SerializeField] private ParticleSystem RightParticles;

    [SerializeField] private GameObject MenuButton;
    [SerializeField] private GameObject SeparatePanel;

    private const int puzzleSize = 3;
    private const float swapDuration = 0.4f;
    private const float scaleMultiplierWhenSelected = 1.1f;

    /// <summary>
    /// Pieces in solved order as created; entry i carries the tile cut from row i/3, column i%3 of
    /// the image, and this list is never reordered.
    /// </summary>
    private List<Transform> pieces;
    /// <summary>
    /// Current slot order: entry i is the piece sitting in grid slot i; updateStatus compares it
    /// with pieces index by index.
    /// </summary>
    private List<Transform> scrambledPieces;
    /// <summary>
    /// Pieces with a running move animation, from the start of the slide until their depth shrink
    /// ends; clicks on them are ignored.
    /// </summary>
    private HashSet<Transform> movingPieces = new HashSet<Transform>();
    private Transform selectedPiece;

    /// <summary>
    /// Captured in Start so reset can undo the completion animation, which raises the board 12.5
    /// units and overwrites its X.
    /// </summary>
    private Vector3 originalPuzzleParentPosition;

    /// <summary>
    /// Set once a solve is detected; blocks every further click until reset clears it.
    /// </summary>
    private bool puzzleCompleted;

    private void Awake()
    {
        // Each listener added here is removed in OnDestroy, so a destroyed controller receives no
        // events.
        Events.AddListener<ResetGameEvent>(onReset);
        Events.AddListener<PuzzlePieceClickedEvent>(onPuzzlePieceClicked);
        Events.AddListener<NoTimeLeftEvent>(OnNoTimeLeft);
    }

    void OnDestroy()
    {
        Events.RemoveListener<ResetGameEvent>(onReset);
        Events.RemoveListener<PuzzlePieceClickedEvent>(onPuzzlePieceClicked);
        Events.RemoveListener<NoTimeLeftEvent>(OnNoTimeLeft);
    }

    void Start()
    {
        Events.Raise(new GameTypeSelectEvent
        {
            GameType = GameType.Puzzle,
        });

        // Create the puzzle pieces and save them.
        pieces = createPuzzlePieces();
        
        // Choose a sprite and apply it on all puzzle pieces and the preview image.
        Sprite sprite = getPuzzleSprite();
        ImagePreview.sprite = sprite;

        // Save where the puzzle pieces parent object is.
        originalPuzzleParentPosition = PuzzlePiecesParent.position;

        // Divide the texture and apply it on all the pieces.
        divideAndApplyTexture(pieces, sprite.texture);
        
        // Copied so that shuffling leaves pieces intact as the solved reference.
        scrambledPieces = new List<Transform>(pieces);
        ShuffleAndForceDifferentIndexes(scrambledPieces);
        positionPuzzlePieces(scrambledPieces);

        // Every piece starts outside its slot, so this first check finds zero correct pieces and
        // cannot trigger completion.
        updateStatus();
        restartScoreTimer();
        puzzleCompleted = false;
    }

    private void restartScoreTimer()
    {
        // Shared by Start and reset, so each new scramble sets up and starts the score timer
        // again.
        scoreController.Setup(null);
        scoreController.PlayTimer();
    }

    private void onPuzzlePieceClicked(PuzzlePieceClickedEvent ev)
    {
        if (puzzleCompleted) return;

        Transform piece = ev.PieceObject.transform;
        // Pieces still sliding are ignored so a running swap cannot be retargeted.
        if (movingPieces.Contains(piece)) return;

        if (selectedPiece == null)
        {
            // The first pick comes forward to z -2, one unit in front of the default -1 used for
            // the second pick, so the selected piece draws over its partner during the swap.
            StartCoroutine(animatePieceDepth(piece, true, -2f));
            // no piece is selected, select this one
            selectedPiece = piece;
            return;
        }

        if (piece == selectedPiece)
        {
            // Shrinks back to prefab scale and returns to z 0.
            StartCoroutine(animatePieceDepth(piece, false));

            // same piece selected, deselect it
            selectedPiece = null;
            return;
        }

        // different piece selected, swap the two (animation)
        StartCoroutine(animatePieceDepth(piece, true));
        // Both pieces slide in parallel; the selection clears at once, while scrambledPieces is
        // updated only when the animation finishes.
        StartCoroutine(animateSwappingPieces(selectedPiece, piece));

        selectedPiece = null;
    }

    private List<Transform> createPuzzlePieces()
    {
        var list = new List<Transform>();

        // Creates nine pieces named "1" to "9"; list order is the solved order that
        // divideAndApplyTexture and updateStatus rely on.
        for (var i = 0; i < puzzleSize * puzzleSize; i++)
        {
            var piece = Instantiate(PuzzlePiecePrefab);
            piece.name = (i + 1).ToString();            
            var pieceTransform = piece.transform;
            // Passing false keeps the prefab's local values relative to the parent; the scale is
            // then copied from the prefab explicitly.
            pieceTransform.SetParent(PuzzlePiecesParent, false);

            pieceTransform.localScale = PuzzlePiecePrefab.transform.localScale;
            list.Add(pieceTransform);
        }

        return list;
    }

    private void positionPuzzlePieces(List<Transform> pieces)
    {
        var pieceScale = PuzzlePiecePrefab.transform.localScale;
        var pieceWidth = Mathf.Abs(pieceScale.x);
        var pieceHeight = Mathf.Abs(pieceScale.y);

        // Lays the grid out centred on the parent: slot i goes to row i/3 (top first) and column
        // i%3. With a piece width of 2, columns sit at x -2, 0 and 2; rows sit at y +h, 0 and -h,
        // all at z 0.
        var initialX = -1 * pieceWidth;
        var initialY = 1 * pieceHeight;

        for (var row = 0; row < puzzleSize; row++)
        {
            for (var column = 0; column < puzzleSize; column++)
            {
                var i = row * puzzleSize + column;
                
                var piece = pieces[i];
                piece.localScale = pieceScale;
                piece.localPosition = new Vector3(initialX + (column * pieceWidth), initialY - (row * pieceHeight), 0f);
            }
        }
    }

    private Sprite getPuzzleSprite()
    {
        // Loads the image named after the current exercise's TotemNum from the "Puzzle Complete
        // Images" Resources folder.
        return Resources.Load<Sprite>("Puzzle Complete Images/" + Overlord.CurrentExercise.TotemNum);
    }

    private void divideAndApplyTexture(List<Transform> pieces, Texture2D texture)
    {
        for (var row = 0; row < puzzleSize; row++)
        {
            for (var column = 0; column < puzzleSize; column++)
            {
                int textureHeight = texture.height;
                int textureSegmentHeight = texture.height / puzzleSize;
                int textureSegmentWidth = texture.width / puzzleSize;

                // Texture pixel rows start at the bottom, so grid row 0 (top) reads from the
                // height minus one segment. For a 300-pixel-high texture the segments are 100
                // high, and rows 0, 1 and 2 read from y 200, 100 and 0; remainder pixels from the
                // integer division are dropped. GetPixels needs a readable texture.
                Color[] pixels = texture.GetPixels(
                    column * textureSegmentWidth,
                    textureHeight - (row + 1) * textureSegmentHeight,
                    textureSegmentWidth,
                    textureSegmentHeight);


                // Each tile gets its own RGB24 texture without mipmaps, so alpha from the source
                // is not kept.
                Texture2D newTex = new Texture2D(textureSegmentWidth, textureSegmentHeight, TextureFormat.RGB24, false);
                newTex.mipMapBias = -0.1f;
                newTex.SetPixels(pixels);
                newTex.Apply();

                var pieceIndex = row * puzzleSize + column;
                var piece = pieces[pieceIndex];

                // Accessing .material gives this renderer its own material instance, so each piece
                // shows only its own tile.
                piece.GetComponent<Renderer>().material.mainTexture = newTex;
            }
        }
    }

    /// <summary>
    /// Scales a piece between prefab scale and 1.1 times that over 0.1 seconds. Coming forward sets
    /// Z before growing; going back shrinks first and resets Z to 0 afterwards. It always starts
    /// from the prefab scale, not the piece's current scale.
    /// </summary>
    private IEnumerator animatePieceDepth(Transform piece, bool comeForward, float depth = -1f)
    {
        var initialScale = PuzzlePiecePrefab.transform.localScale;
        var finalScale = initialScale * scaleMultiplierWhenSelected;
        if (comeForward)
        {
            piece.SetLocalPositionZ(depth);
        }
        else
        {
            var tmp = initialScale;
            initialScale = finalScale;
            finalScale = tmp;
        }

        var duration = 0.1f;
        for (var i = 0f; i < duration; i += Time.deltaTime)
        {
            piece.localScale = Vector3.Lerp(initialScale, finalScale, i / duration);
            yield return null;
        }
        // The loop stops short of t = 1, so the exact final scale is assigned here.
        piece.localScale = finalScale;

        if (!comeForward)
        {
            piece.SetLocalPositionZ(0f);
        }
    }

    private IEnumerator animateSwappingPieces(Transform piece1, Transform piece2)
    {
        var randomClip = MovingStoneSounds.ChooseRandom();
        SoundsPlayer.PlaySound(randomClip, UserProfile.Active.AmbienceVolume);

        // Both target positions are read before either piece has moved, so each piece lands on the
        // other's old slot.
        StartCoroutine(animatePieceToPosition(piece1, piece2.localPosition));
        // Waits only on piece2, whose slide and shrink last as long as piece1's.
        yield return StartCoroutine(animatePieceToPosition(piece2, piece1.localPosition));
        // The slot order is changed only after the movement ends; updateStatus then checks for a
        // solve.
        var firstIndex = scrambledPieces.IndexOf(piece1);
        var secondIndex = scrambledPieces.IndexOf(piece2);
        scrambledPieces.Swap(firstIndex, secondIndex);

        updateStatus();
    }
    
    private IEnumerator animatePieceToPosition(Transform piece, Vector3 finalPosition)
    {
        // The piece stays in movingPieces through the slide and the shrink after it, so it cannot
        // be clicked until it has fully settled.
        movingPieces.Add(piece);

        Vector3 initialPosition = piece.localPosition;

        for (var t = 0f; t < swapDuration; t += Time.deltaTime)
        {
            var newPosition = Vector3.Lerp(initialPosition, finalPosition, t / swapDuration);
            // Keeps the piece's current Z so the depth set by animatePieceDepth holds while it
            // slides.
            newPosition.z = piece.localPosition.z;
            piece.localPosition = newPosition;
            yield return null;
        }
        piece.localPosition = finalPosition;

        yield return StartCoroutine(animatePieceDepth(piece, false));

        movingPieces.Remove(piece);
    }


    public void onReset(ResetGameEvent ev)
    {
        reset();
    }

    private void reset()
    {
        // Stopped coroutines leave animations half done and never remove their movingPieces
        // entries, so pieces are snapped to their slots and the set is cleared by hand.
        StopAllCoroutines();

        // Undoes the lift and horizontal shake of the completion animation.
        PuzzlePiecesParent.position = originalPuzzleParentPosition;
        positionPuzzlePieces(scrambledPieces);

        movingPieces.Clear();
        selectedPiece = null;
        puzzleCompleted = false;
        MenuButton.SetActive(true);

        // The old slot order is kept to find where each piece must travel under the new shuffle.
        List<Transform> oldOrderedList = new List<Transform>(scrambledPieces);
        scrambledPieces = new List<Transform>(pieces);
        ShuffleAndForceDifferentIndexes(scrambledPieces);
        // Distinct values 1 to 9 in random order give each moving piece its own depth, from -1 to
        // -9, so sliding pieces never share a Z.
        List<int> randomIds = Enumerable.Range(1, scrambledPieces.Count).ToList();
        randomIds.Shuffle();

        for (var i = 0; i < oldOrderedList.Count; i++)
        {
            // newIndex is the piece's slot in the new order. The piece in that old slot was just
            // snapped there, so its localPosition is the destination. Pieces whose slot is
            // unchanged do not animate.
            var newIndex = scrambledPieces.IndexOf(oldOrderedList[i]);
            if (oldOrderedList[i] != oldOrderedList[newIndex] && !movingPieces.Contains(oldOrderedList[i]))
            {
                StartCoroutine(animatePieceDepth(oldOrderedList[i], true, -randomIds[i]));
                StartCoroutine(animatePieceToPosition(oldOrderedList[i], oldOrderedList[newIndex].localPosition));
            }
        }

        updateStatus();
        restartScoreTimer();
    }

    /// <summary>
    /// Walks indexes from 1 upward and swaps each with a random earlier index, since Next(i)
    /// returns 0 to i-1. This forms one cycle through the whole list, so no element stays at its
    /// starting index; none of the nine pieces begins in its solved slot.
    /// </summary>
    private static void ShuffleAndForceDifferentIndexes(List<Transform> list)
    {
        System.Random random = new System.Random();
        int n = list.Count;
        for (int i = 1; i < n; i++)
        {
            int r = random.Next(i);
            Transform tmp = list[r];
            list[r] = list[i];
            list[i] = tmp;
        }
    }

    private void updateStatus()
    {
        // Counts the slots that hold their solved piece.
        var correctPieces = 0;
        for (var i = 0; i < pieces.Count; i++)
        {
            if (pieces[i] == scrambledPieces[i])
            {
                correctPieces++;
            }
        }
        
        // For TotemNum 2 the puzzle also counts as solved when everything is in place except
        // pieces 0 and 3, which are exchanged; TotemNum 4 does the same for pieces 2 and 6.
        if (Overlord.CurrentExercise.TotemNum == 2)
        {
            if (correctPieces == pieces.Count - 2 && pieces[0] == scrambledPieces[3] && pieces[3] == scrambledPieces[0])
            {
                correctPieces += 2;
            }
        }
        else if (Overlord.CurrentExercise.TotemNum == 4)
        {
            if (correctPieces == pieces.Count - 2 && pieces[2] == scrambledPieces[6] && pieces[6] == scrambledPieces[2])
            {
                correctPieces += 2;
            }
        }

        // A full count starts the completion sequence.
        if (correctPieces == pieces.Count)
        {
            StartCoroutine(prepareForAnimation());
        }
    }

    private IEnumerator emissionWithDelayedStop(ParticleSystem system, float delay)
    {
        // Emits for delay seconds, then stops; used for the 0.5-second bottom burst.
        system.Play();
        yield return new WaitForSeconds(delay);
        system.Stop();
    }

    private void OnNoTimeLeft(NoTimeLeftEvent ev)
    {
    }

    private void exerciseEnd()
    {
        // If the puzzle has level up sequence, don't show the dialog.
        var dialog = ExerciseFinishedDialog.Create_Puzzle(scoreController);
        if (dialog != null)
        {
            return;
        }
        
        Overlord.CurrentExercise = null;
        // Clears the current exercise before loading level selection, reusing swapDuration (0.4 s)
        // as the transition time.
        SceneLoader.LoadScene(SceneId.LevelSelection, transitionDuration: swapDuration);
    }

    private IEnumerator prepareForAnimation()
    {
        // Set first so no click can start a swap during the sequence.
        puzzleCompleted = true;
        MenuButton.SetActive(false);
        
        scoreController.PauseTimer();

        StartCoroutine(emissionWithDelayedStop(BottomParticles, 0.5f));

        SoundsPlayer.PlaySound(SlidingDoorSound, UserProfile.Active.AmbienceVolume);
        LeftParticles.Play();
        RightParticles.Play();

        float speed = 100f; // speed of the sine wave
        float duration = 2.5f; // duration of the animation
        float delay = 0.5f;
        float counter = 0f; // counter for the animation duration

        // Lifts the board 12.5 units from where it is, linearly over 2 seconds after a 0.5-second
        // wait, matching the particle shrink window.
        PuzzlePiecesParent
            .DOMoveY(12.5f, duration - delay)
            .SetRelative()
            .SetDelay(delay)
            .SetEase(Ease.Linear);
            
        // Starting values are saved so resetParticles can restore the side systems afterwards.
        var originalEmission = LeftParticles.emission.rateOverTime.constantMax;
        var originalY = LeftParticles.transform.localPosition.y;
        var originalScaleY = LeftParticles.transform.localScale.y;

        while (counter < duration)
        {
            counter += Time.deltaTime;

            if (counter >= delay)
            {
                // Over the 2 seconds after the delay these per-frame deltas add up to about -1.
                // With a 0.02 s frame, scaleDelta is -0.01, emission drops by 1% of its start
                // value and the systems move down 0.0625, about 6.25 units in all.
                var scaleDelta = -Time.deltaTime / (duration - delay);
                LeftParticles.transform.AddToLocalScaleY(scaleDelta);
                RightParticles.transform.AddToLocalScaleY(scaleDelta);

                LeftParticles.AddToEmissionRate(scaleDelta * originalEmission);
                RightParticles.AddToEmissionRate(scaleDelta * originalEmission);

                float moveDelta = scaleDelta / 2f * 12.5f;

                LeftParticles.transform.AddToLocalPositionY(moveDelta);
                RightParticles.transform.AddToLocalPositionY(moveDelta);
            }

            // Sets world X each frame to sin(time × 100) / 10, a fast shake within ±0.1 that
            // replaces the board's X rather than adding to it.
            PuzzlePiecesParent.SetPositionX(Mathf.Sin(Time.time * speed) / 10f); // apply sine wave to x position
            
            yield return null;
        }

        resetParticles(originalEmission, originalY, originalScaleY);

        // The unlock dialog appears only when the player's current Level and SubLevel match this
        // exercise; closing it then runs exerciseEnd.
        if (UserProfile.Active.Level == Overlord.CurrentExercise.TotemNum && UserProfile.Active.SubLevel == Overlord.CurrentExercise.ExerciseNum)
        {
            MenuButton.SetActive(false);
            scoreController.gameObject.SetActive(false);
            StartUnlockSequence();
        }
        else
        {        
            exerciseEnd();
        }
    }
    
    private void StartUnlockSequence()
    {       
        FigureLibraryDialog dialog = FigureLibraryDialog.Create(
            BeatSequences.GetSequenceUnlockedInLevel(UserProfile.Active.Level)
            );
        dialog.OnClose += exerciseEnd;
    }
    
    private void resetParticles(float emission, float y, float scaleY)
    {
        // Restores emission rate and local Y from the values saved before the animation, then
        // stops both side systems.
        var systems = new List<ParticleSystem>
            {
                LeftParticles,
                RightParticles,
            };
        
        foreach (var system in systems)
        {
            system.SetEmissionRate(emission);
            system.transform.SetLocalPositionY(y);
            // Adds back what the animation took from the height, so the original scale is restored.
            system.transform.AddToLocalScaleY(scaleY - system.transform.localScale.y);

            system.Stop();
            
        }
    }
}
