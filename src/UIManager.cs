/*
 * Keeps one menu at a time open: OpenMenu closes every listed menu and pop-up first, then shows
 * the new one and records it in currentMenu, while the menu that was open moves to lastMenu for
 * OpenLast and CloseMenuOpenLast. IsMenuOpen tells subscribers about each change through
 * OnMenuStateChanged. Each frame Update checks whether anything under the Menus or PopUps
 * containers is active and shows the cursor, or hides it once when they all close. The first
 * instance closes everything and opens the main menu; later copies destroy their GameObject.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class UIManager : MonoBehaviour
{
    public static UIManager Instance { get; private set; }

    [Header("Overlays")]
    [SerializeField] private GameObject timer;
    [SerializeField] private GameObject Ressources;
    [SerializeField] private GameObject Debugging;

    [Space(20)]
    [Header("Menüs")]
    [SerializeField] private GameObject Menus;
    [SerializeField] private GameObject mainMenu;
    [SerializeField] private GameObject optionsMenu;
    [SerializeField] private GameObject pauseMenu;
    [SerializeField] private GameObject inventoryMenu;
    [SerializeField] private GameObject researchMenu;
    [SerializeField] private GameObject loadingMenu;
    [SerializeField] private GameObject savingMenu;
    [SerializeField] private GameObject placementMenu;

    [Space(20)]
    [Header("PopUps")]
    [SerializeField] private GameObject PopUps;
    [SerializeField] public ConfirmPopUp confirmPopUp;
    [SerializeField] public ResearchPopUp researchPopUp;

    [Space(20)]
    [Header("Overlays")]
    [SerializeField] private GameObject PlacementOverlay;

    private GameObject lastMenu;
    private GameObject currentMenu;
    private bool cursor_reset = false;

    // Ereignis, das andere Skripte abonnieren können.
    // Parameter bool isMenuOpen => true wenn ein Menü jetzt offen ist.
    public event System.Action<bool> OnMenuStateChanged;

    private bool _MenuOpen = false;
    public bool IsMenuOpen
    {
        get 
        { 
            return _MenuOpen; 
        }
        private set
        {
            _MenuOpen = value;
            // Fires on every assignment, even an unchanged value; OpenMenu raises false from its
            // CloseMenu call and then true.
            OnMenuStateChanged?.Invoke(value);
        }
    }

    public bool OnMainMenu => mainMenu.activeSelf;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;

            // Leaves only the main menu active when the game starts.
            CloseAllMenus();
            OpenMainMenu();
        }
    }

    private void Update()
    {
        if (InUse())
        {
            MouseUtility.EnsureMouseVisible();
            // cursor_reset remembers that the cursor was shown, so EnsureMouseHidden runs once
            // after the menus close instead of every frame.
            if (!cursor_reset) cursor_reset = true;
        }
        else if (cursor_reset)
        {
            MouseUtility.EnsureMouseHidden();
            cursor_reset = false;
        }
    }

    // Öffnet ein Menü im zentralen Menu-Container, ersetzt das vorherige Menü.
    public void OpenMenu(GameObject menu)
    {
        if (menu == null) return;
        // Schließe ggf. andere Menüs
        CloseMenu();

        // CloseMenu has already moved the previously open menu into lastMenu.
        menu.SetActive(true);
        currentMenu = menu;
        IsMenuOpen = true;
    }

    /// <summary>
    /// Only the listed menus and the two pop-ups are switched off, null fields skipped; the
    /// overlays, IsMenuOpen and currentMenu stay as they are.
    /// </summary>
    public void CloseAllMenus()
    {
        if (mainMenu != null) mainMenu.SetActive(false);
        if (optionsMenu != null) optionsMenu.SetActive(false);
        if (pauseMenu != null) pauseMenu.SetActive(false);
        if (inventoryMenu != null) inventoryMenu.SetActive(false);
        if (researchMenu != null) researchMenu.SetActive(false);
        if (loadingMenu != null) loadingMenu.SetActive(false);
        if (savingMenu != null) savingMenu.SetActive(false);
        if (confirmPopUp != null) confirmPopUp.gameObject.SetActive(false);
        if (researchPopUp != null) researchPopUp.gameObject.SetActive(false);
        if (placementMenu != null) placementMenu.SetActive(false);
    }

    // Schließt aktuelles Menü (z.B. Back-Button im Menü)
    public void CloseMenu()
    {
        // currentMenu is not cleared, so a second CloseMenu in a row leaves lastMenu unchanged.
        lastMenu = currentMenu;
        CloseAllMenus();
        IsMenuOpen = false;
    }

    // Schließt das aktuelle Menü und öffnet das vorherige
    public void CloseMenuOpenLast()
    {
        if (lastMenu != null)
        {
            // CloseMenu makes the menu being left the new lastMenu, and OpenMenu, which closes
            // first, keeps it there while the previous menu is reopened.
            GameObject previous = lastMenu;
            CloseMenu();
            OpenMenu(previous);
        }
        else CloseMenu();
    }

    // UImanager.Instance.OpenLast(); öffnet das vorherige Menü
    public void OpenLast()
    {
        if (lastMenu != null)
        {
            // OpenMenu's own CloseMenu puts the current menu into lastMenu, so calling this twice
            // swaps between two menus.
            OpenMenu(lastMenu);
        }
    }

    public void ShowPopup(string message)
    {
        // Messages go to Interaction_UI as an info dialog, not to confirmPopUp.
        Interaction_UI.instance.Send_Dialog(message, Dialog_Type.info);
    }

    public void OpenMainMenu()
    {
        OpenMenu(mainMenu);
    }

    public void Toggle(GameObject overlay)
    {
        if (overlay == pauseMenu)
        {
            // The pause menu cannot be toggled while a menu opened through OpenMenu is up; other
            // overlays always flip. Toggle never changes currentMenu or IsMenuOpen.
            if (IsMenuOpen) return;
        }

        if (overlay.activeSelf) overlay.SetActive(false);
        else overlay.SetActive(true);
    }

    // Beispiele für spezifische Öffner (können auch über OpenMenu(...) genutzt werden)
    public void OpenOptions() => OpenMenu(optionsMenu);

    public void OpenPauseMenu()
    {
        // The pause menu does not open over the main menu.
        if (!mainMenu.activeSelf) OpenMenu(pauseMenu);
    }

    public void OpenInventory() => OpenMenu(inventoryMenu);
    public void OpenResearch() => OpenMenu(researchMenu);
    public void OpenLoading() => OpenMenu(loadingMenu);
    public void OpenSaving() => OpenMenu(savingMenu);
    /// <summary>
    /// Opened like a menu, so the current menu closes and lastMenu is updated.
    /// </summary>
    public void OpenResearchPopUp() => OpenMenu(researchPopUp.gameObject);
    public void OpenPlacementMenu() => OpenMenu(placementMenu);

    public bool InUse()
    {
        // The returned list also holds the container's own Transform, which is skipped so an
        // active container alone does not count as use; nested children count too.
        foreach (Transform child in Menus.transform.GetComponentsInChildren<Transform>())
        {
            if (child.gameObject.activeSelf && child.gameObject != Menus) return true;
        }
        foreach (Transform child in PopUps.transform.GetComponentsInChildren<Transform>())
        {
            if (child.gameObject.activeSelf && child.gameObject != PopUps) return true;
        }
        return false;
    }

    /// <summary>
    /// Clears the menu history only; active menus and IsMenuOpen are untouched.
    /// </summary>
    public void Reset()
    {
        lastMenu = null;
        currentMenu = null;
    }
}
