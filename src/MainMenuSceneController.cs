/*
 * Drives the main menu scene: it plays or skips the opening intro, then toggles the options and
 * profile panels, opens dialogs and loads other scenes. Panels slide in and out with DOTween, and
 * openedMenu, openedMenuSign and openMenuType record what is open so that CloseOpenedMenu can undo
 * it. Both panel buttons close the current panel before opening another. A full-screen Blocker is
 * shown while a panel is open, and a MenuCloseEvent raised elsewhere also closes the panel. The
 * intro ends either after a timed Invoke or through Skip, and both paths lead to
 * OnIntroAnimationFinished.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static LicenseCheck;

public class MainMenuSceneController : MonoBehaviour
{
    public enum OpenMenuType { Options, WWW, Profiles }

    const float MenuForwardAnimationDuration = 0.25f;
    const float MenuBackwardAnimationDuration = 0.2f;

    [SerializeField]
    GameObject Animated;
    [SerializeField]
    GameObject SignOptions;
    [SerializeField]
    GameObject SignWWW;
    [SerializeField]
    GameObject PlayerArea;
    [SerializeField]
    GameObject PlayerAreaButton;
    [SerializeField]
    GameObject PlayerAreaBackButton;
    [SerializeField]
    GameObject AmbientAudio;
    [SerializeField]
    RectTransform PlayersMenu;
    [SerializeField]
    RectTransform OptionsMenu;
    [SerializeField]
    RectTransform WWWMenu;
    [SerializeField]
    GameObject ExitButton;
    [SerializeField]
    GameObject Blocker;

    /// <summary>
    /// Kind of the last opened panel, starting as Profiles. It is not reset on close, so
    /// CloseOpenedMenu keeps acting on the most recent kind.
    /// </summary>
    OpenMenuType openMenuType = OpenMenuType.Profiles;
    RectTransform openedMenu;
    GameObject openedMenuSign;
    /// <summary>
    /// Set only while the intro can still be skipped by key. Update polls it and
    /// OnIntroAnimationFinished clears it.
    /// </summary>
    SkipKeyBindings skipKeyBindings;
    
    void Awake()
    {
        Events.AddListener<MenuCloseEvent>(OnMenuClose);
    }

    void OnDestroy()
    {
        Events.RemoveListener<MenuCloseEvent>(OnMenuClose);
    }

    private void Start()
    {
        // Coming from the opening scene, the intro plays: the player area stays hidden and
        // OnIntroAnimationFinished runs after 7 seconds unless Skip runs first. The flag is
        // cleared so that a later return to this scene jumps straight to the end state.
        if (Overlord.ComesFromOpening)
        {
            SetActivePlayerArea(false);
            skipKeyBindings = new SkipKeyBindings(null);

            Invoke("OnIntroAnimationFinished", 7f);

            Overlord.ComesFromOpening = false;
        }
        else
        {
            Skip();
        }
        // Starts the closing tween and completes it at once, so the profiles panel begins
        // off-screen, scaled to zero and deactivated, with no visible slide.
        AnimateMenuBackward(PlayersMenu);
        PlayersMenu.DOComplete();
    }

    private void Update()
    {
        if (skipKeyBindings != null && skipKeyBindings.CheckKeys())
        {
            Skip();
        }
    }

    
    public void OnExitClick()
    {
        CloseOpenedMenu();
        ConfirmationDialog dialog = ConfirmationDialog.Create(String.Format(Language.Get("main-menu-really-exit"), Language.Get("app-name")));
        dialog.OnEndAnimationAfterConfirm += UnityUtils.ExitApplication;
    }

    public void OnStartClick()
    {
        Overlord.ComesFromMainMenu = true;
        // The panel is deactivated directly rather than animated out, because a scene load
        // follows.
        DisableOpenMenu();
        if (UserProfile.Active.IsFirstTime)
        {
            SceneLoader.LoadScene(SceneId.FavoriteLevels, false);
        }
        else
        {
            SceneLoader.LoadScene(SceneId.LevelSelection, false);
        }
    }

    public void OnOptionsClick()
    {
        // Clicking the same button again closes the panel, so the button works as a toggle.
        if (openedMenu == OptionsMenu)
        {
            CloseOpenedMenu();
        }
        else
        {
            CloseOpenedMenu();
            OpenMenu(OptionsMenu, OpenMenuType.Options);
            SetActiveSign(SignOptions);
        }
    }

    public void OnWWWClick()
    {
        CloseOpenedMenu();
        WWWDialog.Create(null);
    }

    public void OnProfileClick()
    {
        if (openedMenu == PlayersMenu)
        {
            CloseOpenedMenu();
        }
        else
        {
            CloseOpenedMenu();
            OpenMenu(PlayersMenu, OpenMenuType.Profiles);
            // While profiles are open, the player area button is replaced by its back button.
            // CloseOpenedMenu reverses this.
            PlayerAreaButton.SetActive(false);
            PlayerAreaBackButton.SetActive(true);
        }
    }

    public void OnCreditsClick()
    {
        DisableOpenMenu();
        SceneLoader.LoadScene(SceneId.Credits, false, 0.15f);
    }

    /// <summary>
    /// The parameter shadows the field of the same name, so the field is written through this.
    /// </summary>
    void OpenMenu(RectTransform menu, OpenMenuType openMenuType)
    {
        if (!menu.gameObject.activeSelf)
        {
            menu.gameObject.SetActive(true);
        }

        if(!Blocker.activeSelf)
        {
            Blocker.SetActive(true);
        }

        // Only the profiles panel keeps the player area visible beside it.
        if (openMenuType != OpenMenuType.Profiles)
        {
            SetActivePlayerArea(false);
        }

        AnimateMenuForward(menu);
        openedMenu = menu;
        this.openMenuType = openMenuType;
    }

    void SetActiveSign(GameObject sign)
    {
        // Swaps the sign's normal and pressed sprites so it looks held down. The sign is recorded
        // so that CloseOpenedMenu can swap the sprites back.
        SwitchButtonUpDownSprites(sign);
        openedMenuSign = sign;
    }

    void CloseOpenedMenu()
    {
        if (openedMenu != null)
        {
            AnimateMenuBackward(openedMenu);
            openedMenu = null;
        }

        if (openedMenuSign != null)
        {
            SwitchButtonUpDownSprites(openedMenuSign);
            openedMenuSign = null;
        }

        // Branches on the kind of the last opened panel. After profiles, the player button and its
        // back button are swapped back; otherwise the whole player area reappears. If no panel has
        // been opened yet, this takes the Profiles branch, because that is the initial value.
        if (openMenuType == OpenMenuType.Profiles)
        {
            PlayerAreaButton.SetActive(true);
            PlayerAreaBackButton.SetActive(false);
        }
        else
        {
            SetActivePlayerArea(true);
        }

        if(Blocker.activeSelf)
        {            
            Blocker.SetActive(false);
        }
    }

    void DisableOpenMenu()
    {
        if(openedMenu != null)
        {
            openedMenu.gameObject.SetActive(false);
        }
    }

    public void CloseMenu()
    {
        CloseOpenedMenu();
    }

    public void CloseMenuOrExit()
    {
        if(openedMenu != null)
        {
            CloseOpenedMenu();
        }
        else
        {
            // With no panel open, the request becomes a submit on the exit button, which runs
            // whatever submit handler that button has.
            ExecuteEvents.Execute(ExitButton, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
        }
    }

    void OnMenuClose(MenuCloseEvent ev)
    {
        CloseOpenedMenu();
    }

    void SwitchButtonUpDownSprites(GameObject buttonObject)
    {
        var image = buttonObject.GetComponent<Image>();
        var button = buttonObject.GetComponent<Button>();

        // SpriteState is a struct, so the edited copy must be assigned back to the button.
        // Swapping the image sprite with the pressed sprite undoes itself: a second call restores
        // the original look.
        var state = button.spriteState;

        var swap = image.sprite;
        image.sprite = state.pressedSprite;
        state.pressedSprite = swap;

        button.spriteState = state;
    }

    public void OnSkipClick()
    {
        Skip();
    }

    void Skip()
    {
        // Jumps the intro state to normalized time 1, its final frame. The intro's AudioSources
        // are then destroyed so that its sound stops.
        Animated.GetComponent<Animator>().Play("intro", -1, 1f);

        foreach (var source in Animated.GetComponents<AudioSource>())
        {
            Destroy(source);
        }

        // Cancels the pending 7-second Invoke so that OnIntroAnimationFinished does not run a
        // second time. CancelInvoke without arguments cancels every pending Invoke on this
        // component.
        this.CancelInvoke();
        OnIntroAnimationFinished();
    }

    void OnIntroAnimationFinished()
    {
        ExitButton.SetActive(true);
        SetActivePlayerArea(true);
        AmbientAudio.SetActive(true);
        skipKeyBindings = null;

        if (UserProfile.Active.IsFirstTime)
        {
            InformationDialog.Create(Language.Get("turn-mic-on-in-options"));
        }
    }

    void SetActivePlayerArea(bool enabled)
    {
        PlayerArea.SetActive(enabled);
        PlayerAreaButton.SetActive(enabled);
    }

    private void AnimateMenuForward(RectTransform menu)
    {
        // Killing the running tweens also drops the OnComplete of a pending backward tween, so a
        // panel reopened mid-close is not deactivated afterwards.
        menu.DOKill();
        menu.DOScale(1, 0.125f);
        menu.DOAnchorPosX(-390f, MenuForwardAnimationDuration, false).SetEase(Ease.OutQuad);
    }

    private void AnimateMenuBackward(RectTransform menu)
    {
        menu.DOKill();
        menu.DOScale(0f, 0.1f).SetDelay(0.1f); //tring ento temporizar a saida do texto, para combinar com a animação de entrada.
        // The panel is deactivated only when the slide finishes. The shrink starts after the 0.1 s
        // delay and ends at 0.2 s, together with the slide.
        menu.DOAnchorPosX(-1850f, MenuBackwardAnimationDuration, false).SetEase(Ease.Linear).OnComplete(() => menu.gameObject.SetActive(false));
    }
}
