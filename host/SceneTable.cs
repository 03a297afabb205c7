// The host's scene and prefab tables: what each Unity scene and prefab would hold, written as code
// instead of Unity assets, and the rules that fill what the tables leave out.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    public static class SceneTable
    {
        /// <summary>The scenes in build order; the first is the start-up scene.</summary>
        static readonly List<(string name, Action<SceneBuilder> build)> scenes = new List<(string, Action<SceneBuilder>)>
        {
            ("Startup", s => s.Root("App Startup", "AppStartup", "PrivacyPolicyUpdater")),
            ("Main Menu", s =>
            {
                var canvas = s.Canvas("Main Menu");
                var menu = s.Add(canvas, "MainMenuSceneController");
                // The intro covers the menu; a press on it skips it (on the pointer's down, as the skip keys see a press, so
                // that the one click does not skip twice).
                var intro = s.Child(canvas, "Intro", "Animator", "Image", "EventTrigger");
                intro.GetComponent<Animator>().DefineState("intro", 7f, true);
                Trigger(intro, menu, (EventTriggerType.PointerDown, "OnSkipClick"));
                s.Set(menu, "Animated", intro);
                s.Button(canvas, "Start", menu, "OnStartClick");
                s.Set(menu, "SignOptions", s.Button(canvas, "Options", menu, "OnOptionsClick").gameObject);
                s.Set(menu, "SignWWW", s.Button(canvas, "Links", menu, "OnWWWClick").gameObject);
                s.Button(canvas, "Credits", menu, "OnCreditsClick");
                var area = s.Child(canvas, "Player Area", "PlayerArea");
                s.Set(menu, "PlayerArea", area);
                s.Set(area.GetComponent("PlayerArea"), "label", s.Child(area, "Player Name", "TextMeshProUGUI").GetComponent<TMPro.TextMeshProUGUI>());
                // The pointer over the profiles button brings the player's badge forward, and leaving it sends it back.
                var profiles = s.Button(area, "Profiles", menu, "OnProfileClick").gameObject;
                Trigger(s.Add(profiles, "EventTrigger").gameObject, area.GetComponent("PlayerArea"), (EventTriggerType.PointerEnter, "OnPlayerButtonPointerEnter"), (EventTriggerType.PointerExit, "OnPlayerButtonPointerExit"));
                s.Set(menu, "PlayerAreaButton", profiles);
                s.Set(menu, "PlayerAreaBackButton", s.Inactive(s.Button(area, "Profiles Back", menu, "CloseMenu").gameObject));

                // The players menu starts in place; the controller's Start slides it away.
                var players = s.Child(canvas, "Players Menu", "ScrollRect", "InputContextComponent", "PlayersMenuController");
                s.Set(menu, "PlayersMenu", players.GetComponent<RectTransform>());
                s.OnBack(players.GetComponent("InputContextComponent"), menu, "CloseMenu");
                s.Set(players.GetComponent("PlayersMenuController"), "InputContext", players.GetComponent("InputContextComponent"));
                s.Set(players.GetComponent("PlayersMenuController"), "SceneController", canvas);
                s.Set(players.GetComponent("PlayersMenuController"), "PlayersParent", s.Child(players, "Players").transform);
                s.Set(players.GetComponent("PlayersMenuController"), "AddPlayerButton", s.Button(players, "Add Player", null, null));

                s.Set(menu, "OptionsMenu", s.Inactive(s.Options(canvas, "Options Menu")).GetComponent<RectTransform>());
                var links = s.Inactive(s.Child(canvas, "Links Menu", "WWWMenuController"));
                s.Set(menu, "WWWMenu", links.GetComponent<RectTransform>());
                foreach (var (name, method) in new[] { ("Cornelius Composer", "CorneliusComposerClick"), ("Flute Master", "FluteMasterClick"), ("Visit", "OnVisitClick"), ("Website", "OnBrarolorClick") })
                    s.Button(links, name, links.GetComponent("WWWMenuController"), method);
                // Shown when the intro ends, and with it the menu's input context: its back key closes the open menu, or
                // with none open submits Exit.
                var exit = s.Inactive(s.Button(canvas, "Exit", menu, "OnExitClick").gameObject);
                s.Set(menu, "ExitButton", exit);
                s.OnBack(s.Add(exit, "InputContextComponent"), menu, "CloseMenuOrExit");
                var ambience = s.Inactive(s.Child(canvas, "Ambience", "AudioSource", "AmbienceAudioSource"));
                ambience.GetComponent<AudioSource>().clip = (AudioClip)Assets.Placeholder(typeof(AudioClip), "Main Menu Ambience");
                s.Set(menu, "AmbientAudio", ambience);
                s.Set(menu, "Blocker", s.Inactive(s.Child(canvas, "Blocker")));
                s.Child(canvas, "Trial Banner", "Image", "TrialModeBannerButton", "TrialModeBannerVisibility");
                // The Rhythmiacs take turns at their animation, in random order: its clip's end reports to the manager.
                var rhythmiacs = s.Child(canvas, "Rhythmiacs", "AnimationManager");
                s.Set(rhythmiacs.GetComponent("AnimationManager"), "animators", Enumerable.Range(1, 3).Select(i =>
                {
                    var animator = s.Child(rhythmiacs, "Rhythmiac " + i, "Animator", "RandomAnimatorEventHelper").GetComponent<Animator>();
                    animator.DefineState("idle", 1f);
                    animator.DefineState("animation", 2f);
                    animator.DefineEvent("animation", 1f, "EndEvent");
                    return animator;
                }).ToArray());
                Theme(s);
            }),
            ("Credits", s =>
            {
                var canvas = s.Canvas("Credits");
                var credits = s.Add(canvas, "CreditsSceneController");
                // The credits scroll for as long as their music plays.
                var music = s.Child(canvas, "Music", "AudioSource").GetComponent<AudioSource>();
                music.clip = AudioClip.Create("Credits Music", 60 * 44100, 1, 44100, false);
                s.Set(credits, "musicSource", music);
            }),
            ("Level Selection", s =>
            {
                var canvas = s.Canvas("Level Selection");
                var level = s.Add(canvas, "LevelSelectionSceneController");
                s.Add(canvas, "ReloadSceneOnAppUnlocked");
                var totems = s.Child(canvas, "Totems", "ScrollRect");
                var totemParent = s.Child(totems, "Totem Parent");
                totems.GetComponent<ScrollRect>().content = totemParent.GetComponent<RectTransform>();
                s.Set(level, "TotemsScrollRect", totems.GetComponent<ScrollRect>());
                s.Set(level, "TotemParent", totemParent.transform);
                s.Set(level, "totemPrefab", s.Template("Totem", (t, totem) =>
                    t.Set(t.Add(totem, "TotemObject"), "TotemButton", t.Child(totem, "Button", "Image", "Button").GetComponent<Button>())).GetComponent("TotemObject"));
                s.Button(canvas, "Back", level, "OnBackButtonClick");
                s.Set(level, "templeOfInstrumentsButton", s.Button(canvas, "Temple", level, "OnInstrumentButtonClick"));
                s.Set(level, "figureLibraryButton", s.Button(canvas, "Figure Library", level, "OnFigureButtonClick"));

                // A totem's details, and over them an exercise's sheet, are hidden until a totem is chosen.
                var details = s.Inactive(s.Child(canvas, "Totem Details", "TotemDetailsScreen"));
                var detailsScreen = details.GetComponent("TotemDetailsScreen");
                s.Set(detailsScreen, "totemPiecePrefab", s.Template("Piece", (t, piece) =>
                {
                    t.Add(piece, "Image");
                    t.Set(t.Add(piece, "TotemPiece"), "PieceButton", t.Add(piece, "Button"));
                }).GetComponent("TotemPiece"));
                s.Button(details, "Close Details", detailsScreen, "OnBackButtonClick");
                var sheet = s.Inactive(s.Child(canvas, "Sheet", "SheetDetailsScreen"));
                var sheetScreen = sheet.GetComponent("SheetDetailsScreen");
                s.Set(sheetScreen, "ListenButtonObject", s.Button(sheet, "Listen", sheetScreen, "OnListenButtonClick").gameObject);
                s.Set(sheetScreen, "StyleButtonObject", s.Button(sheet, "Style", sheetScreen, "OnStyleButtonClick").gameObject);
                s.Set(sheetScreen, "PreviousExerciseButton", s.Button(sheet, "Previous Exercise", sheetScreen, "OnPreviousExerciseButtonClick"));
                s.Set(sheetScreen, "NextExerciseButton", s.Button(sheet, "Next Exercise", sheetScreen, "OnNextExerciseButtonClick"));
                s.Button(sheet, "Play", sheetScreen, "OnPlayButtonClick");
                // The time signature's numbers, which hide with it for the games that have none.
                var signature = s.Child(sheet, "Time Signature");
                s.Set(sheetScreen, "TimeSignature", signature);
                foreach (var field in new[] { "timeSignatureUpper", "timeSignatureLower" })
                    s.Set(sheetScreen, field, s.Child(signature, field, "TextMeshProUGUI").GetComponent<TMPro.TextMeshProUGUI>());
                s.Button(sheet, "Sheet Totem", sheetScreen, "OnTotemClick");
                s.Button(sheet, "Close Sheet", sheetScreen, "OnBackButtonClick");
                s.OnBack(s.Child(sheet, "Input Context", "InputContextComponent").GetComponent("InputContextComponent"), sheetScreen, "OnBackButtonClick");
                // Each measure's space has a button that plays that measure.
                s.Set(sheetScreen, "MeasureSpacePrefab", s.Template("Measure Space", (t, space) => t.Button(space, "Listen Measure", null, null)));
                s.Figures();
                Theme(s);
            }),
            // The temple of instruments: the instrument is pressed (pointer down and up), changed with next and previous.
            ("Instrument Tuning", s =>
            {
                var canvas = s.Canvas("Instrument Tuning");
                s.Button(canvas, "Back", s.Add(canvas, "InstrumentTuningSceneController"), "OnBackButtonClick");
                Instrument(s, canvas);
            }),
            // Call and response: a measure slides in and its voices play it while the helper arrow comes
            // up to it, then the player taps it back on the instrument as the arrow sweeps across it.
            ("Drum Game", s =>
            {
                // The exercise's parts start before the game, which plays the metronome as soon as it starts.
                var (canvas, camera) = GameCanvas(s, "Drum Game");
                s.Add(camera.gameObject, "AspectRatioFitterForDrumMaster");
                Exercise(s, canvas, camera);
                var drum = s.Add(s.Root("Drum"), "DrumGameController");
                foreach (var (field, x) in new[] { ("FiguresStartLocation", 20f), ("MeasureStartLocation", -4f), ("MeasureEndLocation", 4f), ("FiguresEndLocation", -20f) })
                {
                    var location = s.Child(drum.gameObject, field).transform;
                    location.position = new Vector3(x, 0, 0);
                    s.Set(drum, field, location);
                }
                var arrow = s.Root("Helper Arrow", "SpriteRenderer", "HelperArrowController").transform;
                arrow.position = new Vector3(-12, 2, 0);
                s.Set(drum, "HelperArrow", arrow);
            }),
            // The measures scroll towards the target; a note is tapped as it reaches it, a long one held.
            ("Rhythm Game", s =>
            {
                var (canvas, camera) = GameCanvas(s, "Rhythm Game");
                Exercise(s, canvas, camera);
                var rhythm = s.Add(s.Root("Rhythm"), "RhythmGameController");
                var target = s.Child(rhythm.gameObject, "TargetObject").transform;
                target.position = new Vector3(-6, 0, 0);
                s.Set(rhythm, "TargetObject", target);
            }),
            // Three carts drive in, one carrying the measure heard; the player picks it with its button, Listen replays it.
            ("Choice Game", s =>
            {
                var (canvas, camera) = GameCanvas(s, "Choice Game");
                Metronome(s, canvas);
                var pause = s.PauseButton(canvas);
                s.Add(s.Child(canvas, "Score"), "ScoreController");
                var choice = s.Add(s.Root("Choice"), "ChoiceGameController");
                // A button beside each cart: its click chooses it, and in the tutorial the pointer's release does.
                var buttons = s.Child(canvas, "Choice Buttons");
                var at = Enumerable.Range(0, 3).Select(i => new Vector2(700, 350 - 400 * i)).ToArray();
                for (var i = 0; i < 3; i++)
                {
                    var button = s.Child(buttons, "Choice " + (i + 1), "Image", "Button", "EventTrigger");
                    button.GetComponent<RectTransform>().anchoredPosition = at[i];
                    button.GetComponent<Button>().onClick.AddPersistentCall(choice, "Choice", i);
                    var up = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
                    up.callback.AddPersistentCall(choice, "ChoiceUp", i);
                    button.GetComponent<EventTrigger>().triggers.Add(up);
                }
                s.Set(choice, "ChoiceButtons", buttons);
                s.Set(choice, "ListenButton", s.Button(canvas, "Listen", choice, "OnListenButtonClick").gameObject);
                // The tutorial's clip: its pointer taps the second cart's button (the tutorial's first answer) as the
                // first measure ends, then the first cart's at the next two.
                var (first, second) = (at[0], at[1]);
                PointerClip(Tutorial(s, canvas, camera, pause, null, second), (5.5f, second, "SimulatePointerDown"), (5.6f, second, "SimulatePointerUp"),
                    (7f, first, null), (11.1f, first, "SimulatePointerDown"), (11.2f, first, "SimulatePointerUp"), (16.7f, first, "SimulatePointerDown"), (16.8f, first, "SimulatePointerUp"));
                s.Figures();
            }),
            // Figure groups float on buoys; the player drags them into the canoe's slots (one a beat) in the order heard.
            ("Math Game", s =>
            {
                var canvas = s.Canvas("Math Game");
                var math = s.Add(s.Root("Math"), "MathGameController");
                s.Set(math, "BuoyPrefab", s.Template("Buoy", (t, buoy) =>
                {
                    t.Add(buoy, "Buoy");
                    t.Set(t.Slot(buoy, "Figure Slot").GetComponent("FigureSlot"), "IsBuoy", true);
                }).GetComponent("Buoy"));
                s.Set(math, "FigureGroupPrefab", s.Template("Figure Group", (t, group) =>
                    t.Set(t.Add(group, "FigureGroup"), "DragArea", t.Child(group, "DragArea", "BoxCollider2D", "DragObjectBehaviour").GetComponent<BoxCollider2D>())).GetComponent("FigureGroup"));
                var canoe = s.Root("Canoe", "Canoe");
                var slots = s.Child(canoe, "Slots");
                s.Set(canoe.GetComponent("Canoe"), "FigureSlotsParent", slots.transform);
                var slot = Enumerable.Range(0, 4).Select(i => new Vector2(-525 + 350 * i, 0)).ToArray();
                for (var i = 0; i < 4; i++) s.Slot(slots, "Slot " + (i + 1)).transform.localPosition = slot[i];
                // The rows where the buoys are laid out: a position and a size (its scale).
                foreach (var (field, y) in new[] { ("TopArea", 330), ("BottomArea", -350) })
                {
                    var area = s.Child(math.gameObject, field).transform;
                    s.Set(math, field, area);
                    area.position = new Vector3(0, y, 0);
                    area.localScale = new Vector3(1800, 60, 1);
                }
                // The camera's world units are the canvas's pixels; its raycaster finds the figure groups' drag areas, not the
                // slots' colliders, which the game's own raycasts look for.
                var camera = s.Root("Main Camera", "Camera", "Physics2DRaycaster").GetComponent<Camera>();
                camera.GetComponent<Physics2DRaycaster>().eventMask = ~LayerMask.GetMask("Figure Slots Detection");
                camera.transform.position = new Vector3(0, 0, -1000);
                camera.orthographicSize = 540;
                canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
                canvas.GetComponent<Canvas>().worldCamera = camera;
                s.Set(math, "Camera", camera);
                // The shaman blows once the first measure is heard; its blowing clip's event plays its sound. The stand-in's
                // states loop, so the blowing one lasts long enough to blow once in an exercise, its sound half a second in.
                var xama = s.Root("Xama", "Animator", "AudioSource", "ShamanSounds");
                xama.GetComponent<Animator>().DefineState("xama idle", 2f);
                xama.GetComponent<Animator>().DefineState("xama soprar", 600f);
                xama.GetComponent<Animator>().DefineEvent("xama soprar", 0.5f / 600f, "onShamanSound");
                s.Set(xama.GetComponent("ShamanSounds"), "ShamanSound", Assets.Placeholder(typeof(AudioClip), "Shaman Sound"));
                s.Set(math, "Xama", xama.GetComponent<Animator>());
                s.Button(canvas, "Listen", math, "OnSoundButtonClick");
                Metronome(s, canvas);
                s.Add(s.Child(canvas, "Score"), "ScoreController");
                var pause = s.PauseButton(canvas);
                // The tutorial's clip: once a measure is heard, its pointer drags the measure's groups in order from their
                // buoys (where the tutorial puts them) into the canoe's slots (where the canoe stops), one a beat.
                PointerClip(Tutorial(s, canvas, camera, pause, null, Vector2.zero), Drags(5.5f,
                    (new Vector2(-323, 309), slot[0]), (new Vector2(-357, -325), slot[1]), (new Vector2(521, 307), slot[2]), (new Vector2(431, -374), slot[3]))
                    .Concat(Drags(18.3f, (new Vector2(51, 302), slot[0]), (new Vector2(550, 317), slot[1]), (new Vector2(571, -324), slot[2]), (new Vector2(36, -344), slot[3]))).ToArray());
                s.Figures();
            }),
            // A picture cut into tiles (named 1 to 9 in their solved order) that a click selects and a second click swaps.
            ("Puzzle Game", s =>
            {
                var canvas = s.Canvas("Puzzle Game");
                var puzzle = s.Add(s.Root("Puzzle"), "SwapPuzzleController");
                s.Set(puzzle, "PuzzlePiecePrefab", s.Template("Puzzle Piece", (t, piece) =>
                {
                    foreach (var component in new[] { "MeshRenderer", "BoxCollider", "SwapPuzzlePiece" }) t.Add(piece, component);
                    piece.transform.localScale = new Vector3(2f, 2f, 1f);
                }));
                s.Set(puzzle, "MovingStoneSounds", new[] { (AudioClip)Assets.Placeholder(typeof(AudioClip), "Moving Stone") });
                s.Set(puzzle, "scoreController", s.Add(s.Child(canvas, "Score"), "ScoreController"));
                s.Set(puzzle, "MenuButton", s.PauseButton(canvas));
                s.Figures();
            }),
            // After a level-up: the figures that the new level unlocks, one by one.
            ("New Figures", s =>
            {
                var canvas = s.Canvas("New Figures");
                var controller = s.Add(canvas, "UnlockedSequenceController");
                s.Add(canvas, "Image");
                s.Inactive(s.Child(canvas, "Background"));
                s.Set(controller, "SoundButton", s.Inactive(s.Button(canvas, "Sound", controller, "OnSoundButtonClick").gameObject).GetComponent<Button>());
                s.Set(controller, "NextButton", s.Inactive(s.Button(canvas, "Next", controller, "OnNextButtonClick").gameObject).GetComponent<Button>());
                s.Set(controller, "SequencesParent", s.Root("Sequences").transform);
                // The figure's name, other name and length (with its half-beat fraction), hidden between figures.
                var description = s.Child(canvas, "Figure Description");
                s.Set(controller, "FigureDescriptionParent", description);
                foreach (var field in new[] { "figureName", "figureOtherName", "figureTime" })
                    s.Set(controller, field, s.Child(description, field, "TextMeshProUGUI").GetComponent<TMPro.TextMeshProUGUI>());
                s.Set(controller, "NoteTimeFraction", s.Child(description, "NoteTimeFraction"));
                s.Figures();
            }),
            // After the story's last totem: a slideshow that the skip key advances.
            ("Ending", s =>
            {
                var canvas = s.Canvas("Ending");
                var ending = s.Add(canvas, "EndingSceneController");
                s.Set(ending, "sectionsParent", Sections(s, canvas, 3));
                Theme(s);
                s.Set(ending, "themeAudioSource", s.Objects.Last().GetComponent<AudioSource>());
            }),
            ("Story", s =>
            {
                var canvas = s.Canvas("Story");
                s.Set(s.Add(canvas, "StorySceneController"), "sectionsParent", Sections(s, canvas, 5));
            }),
        };

        /// <summary>A figure library page of that type: its canvas with its raycaster, its contents, and its buttons
        /// (each the field that holds it, and the button's name) in the area that only the shown page keeps on.</summary>
        static (Component page, GameObject contents, GameObject buttons) LibraryPage(SceneBuilder p, GameObject parent, string name, string type, params (string field, string button)[] buttons)
        {
            var go = p.Child(parent, name, "Canvas", "GraphicRaycaster");
            var page = p.Add(go, type);
            p.Set(page, "canvas", go.GetComponent<Canvas>());
            var contents = p.Child(go, name + " Contents");
            p.Set(page, "contents", contents);
            var area = p.Child(go, name + " Buttons");
            p.Set(page, "anchoringArea", area);
            foreach (var (field, button) in buttons) p.Set(page, field, p.Button(area, button, null, null));
            return (page, contents, area);
        }

        /// <summary>A figure slot of that type that is its own button: a click plays or opens its figure.</summary>
        static Component FigureSlot(SceneBuilder p, GameObject slot, string type)
        {
            p.Add(slot, "Image");
            var figure = p.Add(slot, type);
            p.Set(figure, "Button", p.Add(slot, "Button"));
            return figure;
        }

        /// <summary>A game scene's camera, and its canvas drawn through it, over the figures (in world units).</summary>
        static (GameObject canvas, Camera camera) GameCanvas(SceneBuilder s, string name)
        {
            var camera = s.Root("Main Camera", "Camera").GetComponent<Camera>();
            camera.transform.position = new Vector3(0, 0, -10);
            camera.orthographicSize = 5.4f;
            var canvas = s.Canvas(name);
            canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
            canvas.GetComponent<Canvas>().worldCamera = camera;
            return (canvas, camera);
        }

        /// <summary>What the drum and rhythm exercises share: the instrument, the metronome, the tutorial, the
        /// score with its widgets, the pause and the figures.</summary>
        static void Exercise(SceneBuilder s, GameObject canvas, Camera camera)
        {
            var instrument = Instrument(s, canvas);
            Metronome(s, canvas);
            var pause = s.PauseButton(canvas);
            s.Add(s.Child(canvas, "Score"), "ScoreController");
            // The backing track plays when the game starts it, not when the scene wakes.
            var backing = s.Child(canvas, "Backing Track", "AudioSource", "BackingTrackPlayer");
            backing.GetComponent<AudioSource>().playOnAwake = false;
            s.Set(backing.GetComponent<BackingTrackPlayer>(), "AudioSource", backing.GetComponent<AudioSource>());
            Tutorial(s, canvas, camera, pause, instrument, instrument.GetComponent<RectTransform>().anchoredPosition);
            // With the microphone option on, the beat detector's analyzer hears the microphone that plays through its
            // source, and turns the beats into taps on the instrument; the recorder (key C) saves what it heard.
            var microphone = s.Child(canvas, "Microphone", "AudioSource", "MicrophoneManager", "MicrophoneTestRecorder");
            microphone.GetComponent<AudioSource>().playOnAwake = false;
            s.Child(canvas, "Beat Detector", "SpectrogramAnalyzer_Final", "GameBeatDetector");
            s.Figures();
        }

        /// <summary>An exercise's tutorial over the game: its click blocker, Skip and Retry, and its pointer standing over
        /// the control that it shows (the player taps the pointer to press there, unless the pointer has its own clip).</summary>
        static GameObject Tutorial(SceneBuilder s, GameObject canvas, Camera camera, GameObject pause, InstrumentController instrument, Vector2 pointAt)
        {
            var tutorial = s.Add(s.Child(canvas, "Tutorial", "Animator"), "TutorialController");
            // The tutorial's clip, after which its check mark shows.
            tutorial.GetComponent<Animator>().DefineState("tutorial", 4f);
            s.Set(tutorial, "Animator", tutorial.GetComponent<Animator>());
            s.Set(tutorial, "InstrumentController", instrument);
            s.Set(tutorial, "ViewCamera", camera);
            s.Set(tutorial, "ObjectsToDisable", new[] { pause });
            // The tutorial, and its click blocker over the game, cover the screen.
            var blocker = s.Child(tutorial.gameObject, "Click Blocker", "Image");
            foreach (var rect in new[] { tutorial.GetComponent<RectTransform>(), blocker.GetComponent<RectTransform>() })
            {
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.sizeDelta = Vector2.zero;
            }
            s.Set(tutorial, "ClickBlocker", blocker);
            // The pointer stands at its point; its animation would tap there, so here the player taps the pointer: its down
            // and up are the animation's events.
            var pointer = s.Child(tutorial.gameObject, "Pointer", "AnimationEventsHelper", "EventTrigger");
            pointer.GetComponent<RectTransform>().anchoredPosition = pointAt;
            Trigger(pointer, pointer.GetComponent("AnimationEventsHelper"), "SimulatePointerDown", "SimulatePointerUp");
            s.Set(tutorial, "Pointer", pointer.GetComponent<RectTransform>());
            s.Button(tutorial.gameObject, "Skip", tutorial, "OnSkipButtonClick");
            s.Button(tutorial.gameObject, "Retry", tutorial, "OnRetryButtonClick");
            return pointer;
        }

        /// <summary>A pointer clip's drags, from the start time, one every 1.5 s: down at a point, up at its target.</summary>
        static (float, Vector2, string)[] Drags(float start, params (Vector2 from, Vector2 to)[] drags)
            => drags.SelectMany((drag, i) => new[] { (start + 1.5f * i, drag.from, "SimulatePointerDown"), (start + 1.5f * i + 0.8f, drag.to, "SimulatePointerUp") }).ToArray();

        /// <summary>The pointer's own clip, for a tutorial that it plays by itself: at each key's time (in seconds from
        /// the scene's start) the pointer stands at the key's point, having moved there in a straight line from the
        /// key before, and the key's event (its down or up) fires.</summary>
        static void PointerClip(GameObject pointer, params (float time, Vector2 at, string function)[] keys)
        {
            const float length = 600f;
            var animator = pointer.AddComponent<Animator>();
            animator.DefineState("pointer", length);
            foreach (var (time, at, function) in keys)
            {
                animator.DefineKey("pointer", time, at);
                if (function != null) animator.DefineEvent("pointer", time / length, function);
            }
        }

        /// <summary>The instrument: a tap on its button (or its key, Space) is a press and a release;
        /// next and previous change the instrument.</summary>
        static InstrumentController Instrument(SceneBuilder s, GameObject canvas)
        {
            var instrument = s.Child(canvas, "Instrument", "InstrumentController");
            instrument.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -350);
            var controller = instrument.GetComponent<InstrumentController>();
            var button = s.Child(instrument, "Instrument Button", "Image", "Button", "EventTrigger", "ButtonAddons");
            button.GetComponent<ButtonAddons>().Key = KeyCode.Space;
            Trigger(button, controller, "Press", "Release");
            s.Set(controller, "ButtonObject", button);
            foreach (var (field, name, method, x) in new[] { ("NextInstrumentButton", "Next", "NextInstrument", 200), ("PreviousInstrumentButton", "Previous", "PreviousInstrument", -200) })
            {
                var change = s.Button(instrument, name, controller, method);
                change.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, 0);
                s.Set(controller, field, change.gameObject);
            }
            return controller;
        }

        /// <summary>Wires an object's pointer down and up to the target's methods, as the scene's event trigger does.</summary>
        static void Trigger(GameObject go, Component target, string down, string up)
            => Trigger(go, target, (EventTriggerType.PointerDown, down), (EventTriggerType.PointerUp, up));

        /// <summary>Wires an object's pointer events to the target's methods, as the scene's event trigger does.</summary>
        static void Trigger(GameObject go, Component target, params (EventTriggerType id, string method)[] entries)
        {
            foreach (var (id, method) in entries)
            {
                var entry = new EventTrigger.Entry { eventID = id };
                entry.callback.AddPersistentCall(target, method);
                go.GetComponent<EventTrigger>().triggers.Add(entry);
            }
        }

        /// <summary>The metronome: its animation ticks at the end of each beat (one cycle a beat at its speed);
        /// its speed buttons show while the game is paused.</summary>
        static void Metronome(SceneBuilder s, GameObject canvas)
        {
            var metronome = s.Child(canvas, "Metronome", "Animator", "MetronomeController").GetComponent("MetronomeController");
            // In the top left corner, out of the game's way.
            metronome.GetComponent<RectTransform>().anchoredPosition = new Vector2(-800, 400);
            var animator = metronome.GetComponent<Animator>();
            animator.DefineState("tic tac", 1f);
            animator.DefineEvent("tic tac", 1f, "AnimationTicTac");
            s.Set(metronome, "MetronomeAnimator", animator);
            s.Set(metronome, "MetronomeHeadSprites", new[] { "Easy", "Normal", "Hard" }.Select(d => (Sprite)Assets.Placeholder(typeof(Sprite), "Metronome Head " + d)).ToArray());
            var speed = s.Inactive(s.Child(metronome.gameObject, "Speed Buttons"));
            s.Set(metronome, "SpeedButtonsParent", speed.transform);
            s.Set(metronome, "speedUpButton", s.Button(speed, "Speed Up", metronome, "DifficultyUp"));
            s.Set(metronome, "speedDownButton", s.Button(speed, "Speed Down", metronome, "DifficultyDown"));
        }

        /// <summary>A slideshow's sections, each faded in and out through its canvas group.</summary>
        static Transform Sections(SceneBuilder s, GameObject canvas, int count)
        {
            var sections = s.Child(canvas, "Sections");
            for (var i = 1; i <= count; i++) s.Child(sections, "Section " + i, "CanvasGroup");
            return sections.transform;
        }

        /// <summary>The menu music; each menu scene holds one, and a copy that outlives its scene keeps playing.</summary>
        static void Theme(SceneBuilder s)
            => s.Root("Theme", "AudioSource", "ThemeAudioSource").GetComponent<AudioSource>().clip = (AudioClip)Assets.Placeholder(typeof(AudioClip), "Main Menu Theme");

        /// <summary>The prefabs that the scripts load with Resources.Load, by path.</summary>
        static readonly Dictionary<string, Action<SceneBuilder>> prefabs = new Dictionary<string, Action<SceneBuilder>>
        {
            ["Prefabs/[Event System]"] = p => p.Root("[Event System]", "EventSystem"),
            // Kept across scenes: the screen's size watch, and a black border over what lies outside the aspect
            // ratios that the game is made for, where the limit is on.
            ["Prefabs/[Application]"] = p =>
            {
                var limiter = p.Child(p.Root("[Application]", "ScreenManager"), "Aspect Ratio Limiter", "AspectRatioLimiterEnabler");
                p.Child(limiter, "Black Border", "SpriteRenderer", "BlacknessAspectRatioFitter").GetComponent<SpriteRenderer>().sprite = (Sprite)Assets.Placeholder(typeof(Sprite), "Black Border");
            },
            ["Prefabs/Scene Loader"] = p => p.Root("Scene Loader", "SceneLoaderWithLevelInfo"),
            ["Dialogs/Information Dialog"] = p => p.Button(p.Dialog("InformationDialog", "Confirm"), "OK", "Confirm"),
            ["Dialogs/Information Dialog Without Interaction"] = p => p.Dialog("InformationDialog_WithoutInteraction", null),
            ["Dialogs/Confirmation Dialog"] = p =>
            {
                var dialog = p.Dialog("ConfirmationDialog");
                p.Button(dialog, "Yes", "Confirm");
                p.Button(dialog, "No", "Cancel");
            },
            ["Dialogs/Privacy Policy Dialog"] = p =>
            {
                var dialog = p.Dialog("PrivacyPolicyDialog", null);
                var accept = p.Button(dialog, "Accept", "Confirm");
                p.Set(dialog, "ConfirmButton", accept);
                p.Set(dialog, "ConfirmText", p.Child(accept.gameObject, "Label", "TextMeshProUGUI").GetComponent<TMPro.TextMeshProUGUI>());
            },
            ["Dialogs/Language Chooser Dialog"] = p => p.Dialog("LanguageChooserDialog", null),
            ["Main Menu/Prefabs/Player Item"] = p =>
            {
                // The item shows the profile's name, so a player can tell the items apart ("NAME/Delete").
                var item = p.Root("Player Item", "RectTransform", "TextMeshProUGUI", "PlayerItem");
                p.Button(item, "Player", item.GetComponent("PlayerItem"), "OnPlayerButtonClick");
                p.Button(item, "Delete", item.GetComponent("PlayerItem"), "OnDeleteButtonClick");
            },
            ["Dialogs/Player Name Input Dialog"] = p =>
            {
                var dialog = p.Dialog("PlayerNameInputDialog");
                p.Set(dialog, "InputField", p.Child(dialog.gameObject, "Name", "TMP_InputField", "InputFieldFilenameValidator").GetComponent<TMPro.TMP_InputField>());
                p.Button(dialog, "OK", "Confirm");
                p.Button(dialog, "Cancel", "Cancel");
            },
            ["Dialogs/WWW Dialog"] = p =>
            {
                var dialog = p.Dialog("WWWDialog");
                foreach (var (field, name) in new[] { ("app1Button", "Cornelius Composer"), ("app2Button", "Rhythmic Village"), ("partner1Button", "Publisher"), ("partner2Button", "Partner"), ("extraButton", "World of Music"), ("social1Button", "Facebook"), ("social2Button", "Website") })
                    p.Set(dialog, field, p.Button(dialog.gameObject, name, null, null));
                p.Button(dialog, "Close", "Cancel");
            },
            ["Dialogs/Options Menu Dialog"] = p =>
            {
                var dialog = p.Dialog("OptionsMenuDialog");
                p.Set(dialog, "optionsMenu", p.Options(dialog.gameObject, "Options").GetComponent("OptionsMenuController"));
                p.Set(dialog, "BackButton", p.Button(dialog.gameObject, "Back", null, null));
                // The restart warnings show only once a setting changes.
                foreach (var field in new[] { "RestartDifficultyWarning", "RestartDelayWarning", "RestartMicrophoneWarining" })
                    p.Set(dialog, field, p.Inactive(p.Child(dialog.gameObject, field)).GetComponent<RectTransform>());
            },
            ["Dialogs/Unlock Full Version Dialog"] = p =>
            {
                var dialog = p.Dialog("UnlockFullVersionDialog");
                foreach (var (field, name) in new[] { ("purchaseButton", "Buy"), ("licenseButton", "Licence"), ("skipButton", "Skip"), ("exitButton", "Exit") })
                    p.Set(dialog, field, p.Child(dialog.gameObject, name, "Button").GetComponent<Button>());
                p.Button(dialog, "Close", "Cancel");
            },
            ["Dialogs/Insert License Dialog"] = p =>
            {
                var dialog = p.Dialog("InsertLicenseDialog");
                p.Set(dialog, "idInputField", p.Child(dialog.gameObject, "ID", "TMP_InputField").GetComponent<TMPro.TMP_InputField>());
                p.Set(dialog, "keyInputField", p.Child(dialog.gameObject, "Key", "TMP_InputField").GetComponent<TMPro.TMP_InputField>());
                p.Button(dialog, "OK", "Confirm");
                p.Set(dialog, "cancelButton", p.Button(dialog, "Cancel", "Cancel"));
                p.Set(dialog, "exitButton", p.Child(dialog.gameObject, "Exit", "Button").GetComponent<Button>());
            },
            ["Dialogs/Totem Unlocked Dialog"] = p => p.Button(p.Dialog("TotemUnlockedDialog"), "OK", "Confirm"),
            ["Dialogs/Instrument Unlocked Dialog"] = p => p.Button(p.Dialog("InstrumentUnlockedDialog"), "OK", "Confirm"),
            ["Dialogs/Inner Temple Unlocked Dialog"] = p => p.Button(p.Dialog("InnerTempleUnlockedDialog"), "OK", "Confirm"),
            ["Dialogs/Figure Library Unlocked Dialog"] = p => p.Button(p.Dialog("FigureLibraryUnlockedDialog"), "OK", "Confirm"),
            // Three pages that slide in turn: the grid of figures, a figure's page and the note values' tree. Each page
            // has its own canvas, its contents, and its buttons in an area that only the shown page keeps on.
            ["Dialogs/Figure Library Dialog"] = p =>
            {
                var dialog = p.Dialog("FigureLibraryDialog");
                var frame = p.Child(dialog.gameObject, "Frame");
                p.Set(dialog, "DialogTransform", frame.GetComponent<RectTransform>());
                var (grid, gridContents, gridButtons) = LibraryPage(p, frame, "Grid", "FigureLibraryGrid", ("backButton", "Close"), ("toggleFacesButton", "Faces"));
                // See all and hide all take turns in one place, which the grid's buttons area turns on and off whole.
                var seeAll = p.Child(gridButtons, "See All Toggle");
                p.Set(grid, "showAllNotesButton", p.Button(seeAll, "See All", null, null));
                p.Set(grid, "hideAllNotesButton", p.Button(seeAll, "Hide All", null, null));
                var figures = p.Child(gridContents, "Figures", "ScrollRect");
                p.Set(grid, "scrollRect", figures.GetComponent<ScrollRect>());
                p.Set(grid, "animatedFiguresParent", p.Child(figures, "Animated Figures").GetComponent<RectTransform>());
                p.Set(grid, "staticFiguresParent", p.Child(figures, "Static Figures").GetComponent<RectTransform>());
                p.Set(grid, "figurePrefab", p.Template("Figure Slot", (t, slot) => FigureSlot(t, slot, "LibraryFigureSlotButton")).GetComponent("LibraryFigureSlotButton"));
                var (details, figurePage, _) = LibraryPage(p, frame, "Details", "FigureLibraryDetails", ("backButton", "Back"), ("forwardButton", "Done"), ("toggleFacesButton", "Faces"), ("treeButton", "Tree"), ("nextFigureButton", "Next Figure"), ("previousFigureButton", "Previous Figure"));
                p.Set(details, "figure", FigureSlot(p, p.Child(figurePage, "Figure"), "LibraryFigureSlotButton"));
                p.Set(details, "restFigure", FigureSlot(p, p.Child(figurePage, "Rest Figure"), "LibraryFigureSlotRestButton"));
                foreach (var field in new[] { "title", "smallTitle" }) p.Set(details, field, p.Child(figurePage, field, "TextMeshProUGUI").GetComponent<TMPro.TextMeshProUGUI>());
                var scroll = p.Child(figurePage, "Description", "ScrollRect");
                p.Set(details, "descriptionScrollRect", scroll.GetComponent<ScrollRect>());
                p.Set(details, "description", p.Child(scroll, "description", "TextMeshProUGUI").GetComponent<TMPro.TextMeshProUGUI>());
                // The signature picker stands right of the figure; its marker waits at its left.
                var signature = p.Child(figurePage, "Time Signature");
                signature.transform.localPosition = new Vector3(500, 0, 0);
                var picker = p.Add(signature, "FigureLibraryTimeSignature");
                p.Button(signature, "Next Time Signature", picker, "OnNextTimeSignatureButtonClick");
                p.Button(signature, "Previous Time Signature", picker, "OnPreviousTimeSignatureButtonClick");
                var marker = p.Child(figurePage, "Metronome Marker");
                marker.transform.localPosition = new Vector3(-400, 200, 0);
                p.Set(picker, "metronomeMarker", marker.transform);
                var (tree, rows, _) = LibraryPage(p, frame, "Tree", "FigureLibraryTree", ("backButton", "Tree Back"), ("toggleFacesButton", "Faces"));
                p.Set(tree, "rows", Enumerable.Range(1, 5).Select(i => p.Child(rows, "Row " + i).transform).ToArray());
            },
            ["Dialogs/Exercise Finished Dialog"] = p =>
            {
                var dialog = p.Dialog("ExerciseFinishedDialog");
                p.Button(dialog, "Retry", "OnRetryButtonClick");
                p.Set(dialog, "NextButton", p.Button(dialog, "Next", "OnNextButtonClick"));
                p.Button(dialog, "Totems", "OnBackButtonClick");
                // The rate prompt, shown over the dialog when it is time to ask.
                p.Set(dialog, "rateMenuPrefab", p.Template("Rate Menu", (t, menu) =>
                {
                    var rate = t.Add(menu, "RateMenu");
                    foreach (var (field, name, method) in new[] { ("ButtonYes", "Rate Yes", "OnYesClick"), ("ButtonNo", "Rate No", "OnNoClick"), ("ButtonAskLater", "Ask Later", "OnAskMeLaterClick") })
                    {
                        var button = t.Button(menu, name, rate, method);
                        t.Child(button.gameObject, "Label", "TextMeshProUGUI");
                        t.Set(rate, field, button);
                    }
                }).GetComponent("RateMenu"));
            },
            ["Dialogs/Full Game Features Dialog"] = p =>
            {
                var dialog = p.Dialog("FullGameFeaturesDialog");
                p.Button(dialog, "Unlock", "Confirm");
                p.Button(dialog, "Close", "Cancel");
            },
        };

        public static IEnumerable<string> SceneNames => scenes.Select(s => s.name);

        internal static bool Build(string name, GameHost host)
        {
            var entry = scenes.FirstOrDefault(s => s.name == name);
            if (entry.build == null) return false;
            var builder = new SceneBuilder(host, "scene " + name);
            entry.build(builder);
            builder.Fill();
            return true;
        }

        internal static GameObject BuildPrefab(string path, GameHost host)
        {
            if (!prefabs.TryGetValue(path, out var build)) return null;
            var builder = new SceneBuilder(host, "prefab " + path);
            build(builder);
            builder.Fill();
            return builder.Objects.FirstOrDefault();
        }
    }

    /// <summary>Builds the objects of one scene or prefab, then fills their unset serialized fields
    /// the way the scene would have them.</summary>
    public sealed class SceneBuilder
    {
        readonly GameHost host;
        readonly string what;
        readonly List<GameObject> objects = new List<GameObject>();
        readonly HashSet<(object, string)> leftEmpty = new HashSet<(object, string)>();

        internal SceneBuilder(GameHost host, string what)
        {
            this.host = host;
            this.what = what;
        }

        public IReadOnlyList<GameObject> Objects => objects;

        /// <summary>A root object with the named components.</summary>
        public GameObject Root(string name, params string[] components) => Child(null, name, components);

        /// <summary>A child object with the named components (a RectTransform under UI).</summary>
        public GameObject Child(GameObject parent, string name, params string[] components)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                if (parent.transform is RectTransform) go.AddComponent<RectTransform>();
                go.transform.SetParent(parent.transform, false);
            }
            objects.Add(go);
            foreach (var component in components) Add(go, component);
            return go;
        }

        /// <summary>A screen-space canvas covering the 1920x1080 screen, with its raycaster.</summary>
        public GameObject Canvas(string name)
        {
            var go = Root(name);
            go.AddComponent<RectTransform>();
            go.AddComponent<Canvas>();
            go.AddComponent<GraphicRaycaster>();
            return go;
        }

        /// <summary>A button (with its image) whose click calls the target's method, wired as in the scene.</summary>
        public Button Button(GameObject parent, string name, Component target, string method)
        {
            var button = Child(parent, name, "Image", "Button").GetComponent<Button>();
            if (target != null) button.onClick.AddPersistentCall(target, method);
            return button;
        }

        public Button Button(Component dialog, string name, string method) => Button(dialog.gameObject, name, dialog, method);

        /// <summary>Wires an input context's back key to the target's method, as in the scene.</summary>
        public void OnBack(Component inputContext, Component target, string method)
        {
            var onBack = new UnityEngine.Events.UnityEvent();
            onBack.AddPersistentCall(target, method);
            Set(inputContext, "onBack", onBack);
        }

        /// <summary>An exercise's pause control: a button whose click pauses the game and opens the options.</summary>
        public GameObject PauseButton(GameObject parent)
        {
            var button = Button(parent, "Pause", null, null);
            button.onClick.AddPersistentCall(Add(button.gameObject, "PauseMenuButton"), "OnClick");
            return button.gameObject;
        }

        /// <summary>A figure slot (of a buoy or of the canoe): its collider on the layer where the game
        /// looks for the slot under a dragged figure group.</summary>
        public GameObject Slot(GameObject parent, string name)
        {
            var slot = Child(parent, name, "FigureSlot");
            var collider = Child(slot, "Collider", "BoxCollider2D");
            if (!LayerMask.Layers.Contains("Figure Slots Detection")) LayerMask.Layers.Add("Figure Slots Detection");
            collider.layer = LayerMask.NameToLayer("Figure Slots Detection");
            collider.GetComponent<BoxCollider2D>().size = new Vector2(350, 256);
            Set(slot.GetComponent("FigureSlot"), "Collider", collider.GetComponent<BoxCollider2D>());
            return slot;
        }

        /// <summary>A dialog prefab: its own canvas holding the dialog component of that type, and the input context
        /// whose back key runs the dialog's method (Cancel unless another is given; none where it must be answered).</summary>
        public Component Dialog(string typeName, string back = "Cancel")
        {
            var dialog = Add(Canvas(typeName), typeName);
            var context = Add(dialog.gameObject, "InputContextComponent");
            if (back != null) OnBack(context, dialog, back);
            return dialog;
        }

        /// <summary>A toggle whose change calls the target's method with the new state, wired as in the scene.</summary>
        public Toggle Toggle(GameObject parent, string name, Component target, string method)
        {
            var toggle = Child(parent, name, "Image", "Toggle").GetComponent<Toggle>();
            toggle.onValueChanged.AddPersistentCall(target, method);
            return toggle;
        }

        /// <summary>A slider with the range it has in the scene, whose change calls the target's method.</summary>
        public Slider Slider(GameObject parent, string name, float min, float max, Component target, string method)
        {
            var slider = Child(parent, name, "Slider").GetComponent<Slider>();
            Set(slider, "m_MinValue", min);
            Set(slider, "m_MaxValue", max);
            Set(slider, "m_WholeNumbers", true);
            slider.onValueChanged.AddPersistentCall(target, method);
            return slider;
        }

        /// <summary>The options panel (main menu and options dialog): OptionsMenuController with its
        /// controls wired to its handlers (a player's slider move is `send` to its handler).</summary>
        public GameObject Options(GameObject parent, string name)
        {
            var panel = Child(parent, name, "ScrollRect", "OptionsMenuController");
            var options = panel.GetComponent("OptionsMenuController");
            foreach (var (field, label, min, max, method) in new[]
            {
                ("MasterVolumeSlider", "Master Volume", 0, 100, "OnChangeMasterVolume"),
                ("MetronomeSlider", "Metronome Volume", 0, 100, "OnChangeMetronomeVolume"),
                ("InstrumentsSlider", "Instruments Volume", 0, 100, "OnChangeInstrumentsVolume"),
                ("BackingTrackSlider", "Backing Track Volume", 0, 100, "OnChangeBackingTrackVolume"),
                ("AmbienceSlider", "Ambience Volume", 0, 100, "OnChangeAmbienceVolume"),
                ("RhythmiacsSlider", "Rhythmiacs Volume", 0, 100, "OnChangeRhythmiacsVolume"),
                ("MicrophoneSensitivitySlider", "Microphone Sensitivity", 0, 100, "OnChangeMicrophoneSensitivity"),
                ("DelaySlider", "Delay", -500, 500, "OnChangeDelay"),
                ("DifficultySlider", "Difficulty", 0, 2, "OnChangeDifficulty"),
            })
                Set(options, field, Slider(panel, label, min, max, options, method));
            Set(options, "MicrophoneToggle", Toggle(panel, "Microphone", options, "OnMicrophoneClick"));
            // The device list (a pick is a set of its value: `send TMP_Dropdown.set_value 1`); it and the sensitivity
            // slider with its value show only while the microphone is on.
            var devices = Child(panel, "Microphone Device", "TMP_Dropdown").GetComponent<TMPro.TMP_Dropdown>();
            devices.onValueChanged.AddPersistentCall(options, "OnMicrophoneDropdownValueChange");
            Set(options, "microphoneDropdown", devices);
            var sensitivity = panel.transform.Find("Microphone Sensitivity").gameObject;
            Set(options, "microphoneSensitivityValue", Child(sensitivity, "Sensitivity Value", "TextMeshProUGUI").GetComponent<TMPro.TextMeshProUGUI>());
            Set(options, "ObjectsToEnableWhenUsingMic", new List<GameObject> { sensitivity, devices.gameObject });
            Set(options, "RestsHaveVoicesToggle", Toggle(panel, "Rests Have Voices", options, "OnRestsHaveVoicesToggleClick"));
            Set(options, "fullscreenToggle", Child(panel, "Fullscreen", "Image", "Toggle").GetComponent<Toggle>());
            Set(options, "LanguageImage", Button(panel, "Language", options, "OnLanguageClick"));
            Button(panel, "Reset", options, "OnResetButtonClick");
            var fullGameInfo = Activator.CreateInstance(TypeNamed("OptionsFullGameInfo"));
            Set(fullGameInfo, "unlockFullGameButton", Button(panel, "Unlock Full Game", options, "OnUnlockButtonClick"));
            Set(fullGameInfo, "changeLicenseButton", Button(panel, "Change Licence", options, "OnUnlockButtonClick"));
            var licence = Child(panel, "Licence Information");
            Set(fullGameInfo, "licenseInformationParent", licence.transform);
            Set(fullGameInfo, "licenseInformation", Child(licence, "Licence Text", "TextMeshProUGUI").GetComponent<TMPro.TextMeshProUGUI>());
            Set(fullGameInfo, "licenseUpdateButton", Button(licence, "Refresh Licence", options, "OnRefreshLicenseButtonClick"));
            Set(options, "fullGameInfo", fullGameInfo);
            return panel;
        }

        /// <summary>The figure drawer of a scene that shows notes: FigureCreator with its pools and
        /// union builder; its note, animated note and rest prefabs are the templates that the filling
        /// rules make from their components (head, stem, flag, animators, effects).</summary>
        public GameObject Figures() => Root("Figure Creator", "FigureCreator", "FigurePools", "UnionBuilder");

        /// <summary>A prefab that a field holds (its root a UI object), built like scene objects and
        /// filled by the same rules; only Instantiate brings it to life.</summary>
        public GameObject Template(string name, Action<SceneBuilder, GameObject> build) => Assets.Build(() =>
        {
            var builder = new SceneBuilder(host, what + ", template " + name);
            var root = builder.Root(name, "RectTransform");
            build(builder, root);
            builder.Fill();
            return root;
        });

        public GameObject Inactive(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        /// <summary>Adds the component of that type name (the game's, or the engine's).</summary>
        public Component Add(GameObject go, string typeName)
        {
            var type = TypeNamed(typeName);
            if (type == null)
            {
                host.Print($"[host] {what}: {typeName} is not in the build");
                return null;
            }
            return go.AddComponent(type);
        }

        /// <summary>Sets a field or property of a component (or of a serializable object it holds), public or
        /// not; a field set to null is one that the scene leaves empty, and the filling rules leave it so.</summary>
        public void Set(object component, string member, object value)
        {
            if (component == null || component is Component c && c == null) return;
            if (value == null) leftEmpty.Add((component, member));
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            for (var t = component.GetType(); t != null; t = t.BaseType)
            {
                var field = t.GetField(member, flags | System.Reflection.BindingFlags.DeclaredOnly);
                if (field != null) { field.SetValue(component, value); return; }
                var property = t.GetProperty(member, flags | System.Reflection.BindingFlags.DeclaredOnly);
                if (property != null && property.CanWrite) { property.SetValue(component, value); return; }
            }
            host.Print($"[host] {what}: {component.GetType().Name} has no member {member}");
        }

        static readonly System.Reflection.Assembly[] assemblies =
        {
            GameHost.GameAssembly, typeof(GameObject).Assembly, typeof(TMPro.TMP_Text).Assembly,
        };

        public static Type TypeNamed(string name)
            => assemblies.Select(a => a.GetTypes().FirstOrDefault(t => t.Name == name || t.FullName == name)).FirstOrDefault(t => t != null);

        internal void Fill() => new Filler(objects, leftEmpty).Run();
    }

    /// <summary>The filling rules: a null serialized field of a game component type binds to the
    /// instance that this scene (or prefab) holds, else to a new child named after the field; an engine
    /// type gets a new child; a field whose name ends in "Prefab" gets a detached template; assets
    /// get placeholders; null arrays, lists, strings and serializable classes become empty ones. A field
    /// that the table sets to null stays empty.</summary>
    sealed class Filler
    {
        readonly List<GameObject> objects;
        readonly Queue<Component> queue = new Queue<Component>();
        readonly HashSet<(object, string)> leftEmpty;

        internal Filler(List<GameObject> roots, HashSet<(object, string)> leftEmpty = null)
        {
            this.leftEmpty = leftEmpty ?? new HashSet<(object, string)>();
            objects = roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).Distinct().ToList();
        }

        internal void Run()
        {
            foreach (var c in objects.SelectMany(o => o.GetComponents<Component>()).ToList()) queue.Enqueue(c);
            while (queue.Count > 0) FillComponent(queue.Dequeue());
        }

        static bool IsGame(Type t) => t.Assembly == GameHost.GameAssembly;

        void FillComponent(Component c)
        {
            if (!IsGame(c.GetType())) return;
            for (var t = c.GetType(); t != null && IsGame(t); t = t.BaseType)
                foreach (var field in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || field.IsInitOnly) continue;
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)) continue;
                    if (leftEmpty.Contains((c, field.Name))) continue;
                    var value = Value(c, field.Name, field.FieldType, field.GetValue(c));
                    if (value != null) field.SetValue(c, value);
                }
        }

        /// <summary>The value that a null field gets, or null to leave the field as it is.</summary>
        object Value(Component owner, string name, Type type, object current)
        {
            if (current is UnityEngine.Object o ? o != null : current != null) return null;
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (!typeof(UnityEngine.Object).IsAssignableFrom(type))
                return type.IsClass && type.IsSerializable && (IsGame(type) || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(type)) && type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
                return Assets.Placeholder(Concrete(type) ?? type, name);
            if (name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase)) return Template(type, name);
            if (IsGame(type))
            {
                var instance = objects.SelectMany(go => go.GetComponents(type)).FirstOrDefault();
                if (instance != null) return instance;
            }
            var concrete = Concrete(type);
            if (concrete == null) return null;
            var child = new GameObject(name);
            if (owner.transform is RectTransform) child.AddComponent<RectTransform>();
            child.transform.SetParent(owner.transform, false);
            objects.Add(child);
            return Attach(child, concrete);
        }

        object Attach(GameObject go, Type concrete)
        {
            if (concrete == typeof(GameObject)) return go;
            var component = typeof(Transform).IsAssignableFrom(concrete) ? go.AddComponent(concrete) : go.GetComponent(concrete) ?? go.AddComponent(concrete);
            foreach (var c in go.GetComponents<Component>()) queue.Enqueue(c);
            return component;
        }

        /// <summary>A detached template, brought to life only by Instantiate.</summary>
        object Template(Type type, string name)
        {
            var concrete = Concrete(type);
            if (concrete == null) return null;
            return Assets.Build(() =>
            {
                var go = new GameObject(name);
                var filler = new Filler(new List<GameObject> { go });
                var result = filler.Attach(go, concrete);
                filler.Run();
                return result;
            });
        }

        /// <summary>The type a scene would hold for a field of that type.</summary>
        static Type Concrete(Type type)
        {
            if (type == typeof(TMPro.TMP_Text)) return typeof(TMPro.TextMeshProUGUI);
            if (type == typeof(Graphic) || type == typeof(MaskableGraphic)) return typeof(Image);
            if (type == typeof(Selectable)) return typeof(Button);
            if (type == typeof(Collider)) return typeof(BoxCollider);
            if (type == typeof(Collider2D)) return typeof(BoxCollider2D);
            if (type == typeof(Renderer)) return typeof(MeshRenderer);
            if (type == typeof(Texture)) return typeof(Texture2D);
            if (!type.IsAbstract) return type;
            return IsGame(type) ? GameHost.GameAssembly.GetTypes().FirstOrDefault(t => type.IsAssignableFrom(t) && !t.IsAbstract) : null;
        }
    }
}
