/*
 * Keeps a stack of full-screen menus with at most one dialogue above them, and switches menus with
 * fade clips played on this object's Animator. ChangeMenu fades out and hides the current menu,
 * then pushes and shows the new one, while PreviousMenu or the Escape key pops back. An open
 * dialogue is closed instead of changing menus. The parental gate and the locked-content popup are
 * shown in the same single dialogue slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuManager : MonoSingleton<MenuManager>
{
    public ParentalGate ParentalGate;
    public RuntimePlatform[] ParentalGatePlatforms;

    public GameObject ExitMenu;
    public GameObject ExitFromMenu;
    public GameObject FishSelectMenu;
    public GameObject LockedDialog;

    /// <summary>
    /// The one dialogue on screen, or null; showing a different one hides this one first.
    /// </summary>
    private GameObject currentDialogue;
    /// <summary>
    /// The top of the stack is the visible menu, and lower entries are hidden menus to return to.
    /// </summary>
    private Stack<GameObject> menus;
    private GameObject silentMenu;
    private Animator animator;

    /// <summary>
    /// Lets the locked dialog pop up over the fish menu at most once while this manager lives; it
    /// is also cleared once the game is unlocked.
    /// </summary>
    private bool fishSelectFirstShow = true;
    /// <summary>
    /// Seconds waited after starting FadeOut before the old menu is hidden.
    /// </summary>
    private float transitionTime = 0.15f;
    /// <summary>
    /// Cleared during a back transition so that repeated back presses can't pop several menus
    /// within one fade.
    /// </summary>
    private bool enablePrevious = true;

    protected override void Awake()
    {
        base.Awake();
        menus = new Stack<GameObject>();
        animator = GetComponent<Animator>();
    }
    
    public void Update()
    {
        // On the ExitFromMenu menu with no dialogue open, Escape offers the exit dialogue instead
        // of going back; everywhere else it goes back or closes the open dialogue.
        if(Input.GetKeyUp(KeyCode.Escape) && menus.Count > 0 && (menus.Peek() == ExitFromMenu) && 
            !MenuManager.Instance.IsShowingDialogue())
        {
            MenuManager.Instance.ShowDialogue(ExitMenu);
        }
        else if (Input.GetKeyUp(KeyCode.Escape))
        {
            PreviousMenu();
        }
    }

    public void ShowParentalGate(ParentalGateAction action)
    {
        // Platforms listed in the inspector get the gate, which runs the action once passed; on
        // any other platform the action runs at once.
        List<RuntimePlatform> list = new List<RuntimePlatform>(ParentalGatePlatforms);
        if (list.Contains(Application.platform))
        {
            ParentalGate.SetGateAction(action);
            ShowDialogue(ParentalGate.gameObject);
        }
        else
        {
            action.PerformAction();
        }
    }

    public void ChangeMenu(GameObject menuObject)
    {
        ChangeMenuSilent(menuObject);
        GameSettings.Instance.PlayUIClick();
    }

    public bool IsShowingDialogue()
    {
        return currentDialogue != null;
    }
    public bool IsShowingDialogue(string name)
    {
        return IsShowingDialogue() && currentDialogue.name == name;
    }

    IEnumerator ChangeMenuFade(GameObject menuObject)
    {
        // A request for the menu already on top does nothing.
        if(menus.Count > 0 && menus.Peek() == menuObject) // Same menu check
            yield break;

        // With a dialogue open, the request only closes it and the menu stays, so the caller has
        // to ask again.
        if (currentDialogue != null)
        {
            ExitDialogue(true);
            yield break;
        }

        if (menus.Count > 0)
        {
            animator.Play("FadeOut");
            // Wait for the fade out animation
            yield return new WaitForSeconds(transitionTime);

            menus.Peek().SetActive(false);
        }

        if(silentMenu != null)
        {
            animator.Play("FadeOut");
            yield return new WaitForSeconds(transitionTime);

            silentMenu.SetActive(false);
            silentMenu = null;
        }

        animator.Play("FadeIn");

        // The old menu stays hidden in the stack beneath, so PreviousMenu can return to it.
        menus.Push(menuObject);
        menus.Peek().SetActive(true);

        bool unlocked = GameSettings.Instance.IsGameUnlocked();
        // The locked dialog shows over the fish menu only on its first showing, while locked, when
        // the online flag allows it and the launch count is above the online threshold; with a
        // threshold of 3 it can appear from the fourth launch.
        if (!unlocked && fishSelectFirstShow && menuObject == FishSelectMenu && OnlineSettings.Instance.FirstMenuPopup && 
            GameSettings.Instance.GetLaunchCount() > OnlineSettings.Instance.DelayPopupToMinAppLoads)
        {
            fishSelectFirstShow = false;
            ShowDialogueSilent(LockedDialog);
        }
        else if(unlocked)
        {
            fishSelectFirstShow = false;
        }
    }

    public void ChangeMenuSilent(GameObject menuObject)
    {
        StartCoroutine(ChangeMenuFade(menuObject));
    }

    public void ShowDialogue(GameObject dialogObject)
    {
        ShowDialogueSilent(dialogObject);
        GameSettings.Instance.PlayUIClick();
    }
    public void ShowDialogueSilent(GameObject dialogObject)
    {
        // Showing the same dialogue again is ignored, and a different one replaces the current
        // one.
        if (dialogObject == currentDialogue)
            return;

        if (currentDialogue != null)
        {
            ExitDialogue(true);
        }

        currentDialogue = dialogObject;
        currentDialogue.SetActive(true);
    }

    public void ExitDialogue(bool silent)
    {
        if (currentDialogue == null)
            return;

        currentDialogue.SetActive(false);
        currentDialogue = null;

        if(!silent)
            GameSettings.Instance.PlayUIClick();
    }

    public void PreviousMenu()
    {
        if (enablePrevious == false)
            return;

        GameSettings.Instance.PlayUIClick();
        StartCoroutine(PreviousMenuFade());
    }

    IEnumerator PreviousMenuFade()
    {
        if (currentDialogue != null)
        {
            ExitDialogue(false);
            yield break;
        }
        
        // The bottom menu is never popped, so going back from the first menu does nothing.
        if (menus.Count == 0 || menus.Count == 1)
            yield break;

        animator.Play("FadeOut");

        // The menu is popped before the wait, so the stack already shows the menu being returned
        // to.
        GameObject currentMenu = menus.Pop();
        enablePrevious = false;
        
        yield return new WaitForSeconds(transitionTime);

        currentMenu.SetActive(false);

        animator.Play("FadeIn");

        if (menus.Count > 0)
        {
            menus.Peek().SetActive(true);
        }
        enablePrevious = true;
    }
}
