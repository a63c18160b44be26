using System;
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Singleton that stores control bindings and mouse sensitivity in two binary files, one snapshot
/// of the defaults and one custom file, and applies saved overrides on the main thread.
/// </summary>
public class ControlManager : MonoBehaviour
{
    public static ControlManager instance;
    [SerializeField] private InputSettings inputSettings;
    [SerializeField] private PlayerInput playerInput;

    // FileManager-Instanzen als Felder, die man im Inspektor setzen kann:
    // relativePath, fileName und fileType sind im FileManager so definiert.
    [SerializeField] private FileManager defaultMapping = new FileManager();
    [SerializeField] private FileManager customMapping = new FileManager();

    public InputSettings Settings => inputSettings;
    public PlayerInput PlayerInput => playerInput;

    // Hilfsliste zum Übergeben der Overrides vom Hintergrund-IO zum Main-Thread
    private List<(string actionName, BindingPart bindingPart, string overridePath)> loadedOverrides =
        new List<(string, BindingPart, string)>();
    private bool applyPending = false;

    void Awake()
    {
        if (instance == null)
            instance = this;
        else
        {
            Debug.LogError("ControlManager darf nur einmal existieren.");
            // Only this component is destroyed, not its GameObject, so other components on a
            // duplicate object stay alive.
            Destroy(this);
        }
    }

    private async void Start()
    {
        // The defaults are captured before any custom file is loaded, so the snapshot holds the
        // overrides present at start rather than the custom ones.
        await SaveDefaultMapping();
        
        if (!customMapping.Exists)
            return;
        
        LoadMapping(customMapping);
    }

    void Update()
    {
        // LoadMapping only raises this flag once the file is read, so binding overrides are
        // applied here, in the next frame's Update.
        if (applyPending)
        {
            applyPending = false;
            OverrideOnStart();
        }
    }
    /// <summary>
    /// Save the default bindings informatino in Background
    /// </summary>
    private async Task SaveDefaultMapping()
    {
        if (defaultMapping.Exists) defaultMapping.Delete();

        await defaultMapping.SaveAsync(WriteMapping);
    }

    /// <summary>
    /// Writes the sensitivity and the bindings that exist; both mapping files use it.
    /// </summary>
    private void WriteMapping(System.IO.BinaryWriter writer)
    {
        // File layout: ushort entry count, three floats (UI, camera X, camera Y), then for each
        // entry a string action name, an int BindingPart and a string override path. LoadMapping
        // must read in the same order.
        var entries = new List<(string actionName, BindingPart bindingPart, string overridePath)>();
        for (int i = 0; i < inputSettings.buttonBindings.Count; i++)
        {
            var entry = inputSettings.buttonBindings[i];
            var action = playerInput.actions.FindAction(entry.actionName);
            if (action == null)
            {
                continue;
            }

            int idx = GetBindingIndex(action, entry.bindingPart);
            if (idx < 0)
            {
                continue;
            }

            // overridePath enthält z. B. "<Keyboard>/w" oder "<Mouse>/leftButton". A missing
            // override is stored as an empty string, and OverrideOnStart skips empty paths, so
            // that binding keeps its asset path.
            entries.Add((entry.actionName, entry.bindingPart, action.bindings[idx].overridePath ?? ""));
        }

        // Anzahl an Binding-Einträgen: only the entries written below are counted.
        writer.Write((ushort)entries.Count);

        // ---------------------------------------------
        // Mouse Sensitivity (float)
        // ---------------------------------------------
        writer.Write(inputSettings.UISens);
        writer.Write(inputSettings.CameraSensX);
        writer.Write(inputSettings.CameraSensY);

        foreach (var (actionName, bindingPart, overridePath) in entries)
        {
            writer.Write(actionName);
            writer.Write((int)bindingPart);
            writer.Write(overridePath);
        }
    }
    /// <summary>
    /// Load Binding information in Background and apply it on main-thru
    /// </summary>
    /// <param name="manager">file to read the bindings from</param>
    private async void LoadMapping(FileManager manager)
    {
        // Clears any earlier pending apply so a half-read file is never applied. It stays false if
        // the count check rejects the file.
        applyPending = false;
        
        await manager.LoadAsync(reader =>
        {
            ushort count = reader.ReadUInt16();
            // A file that declares more entries than the current settings list is rejected before
            // anything is applied, including sensitivity.
            if (count > inputSettings.buttonBindings.Count)
            {
                Debug.LogWarning("Gespeicherte Bindings inkompatibel.");
                return;
            }

            // Sensitivity
            float ui = reader.ReadSingle();
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            // Sensitivity is set while the file is read, before the binding overrides are applied.
            inputSettings.SetSensitivity(ui, x, y);

            loadedOverrides.Clear();

            for (int i = 0; i < count; i++)
            {
                string actionName = reader.ReadString();
                BindingPart part = (BindingPart)reader.ReadInt32();
                string overridePath = reader.ReadString();

                loadedOverrides.Add((actionName, part, overridePath));
            }

            applyPending = true;
        });
    }
    /// <summary>
    /// loads custom bindings on main-thru
    /// </summary>
    private void OverrideOnStart()
    {
        // Every existing override is removed first, so a binding without an entry in the file
        // falls back to the asset's own path.
        playerInput.actions.RemoveAllBindingOverrides();

        foreach (var (actionName, bindingPart, overridePath) in loadedOverrides)
        {
            if (string.IsNullOrEmpty(overridePath))
            {
                continue;
            }

            var action = playerInput.actions.FindAction(actionName);
            if (action == null)
            {
                continue;
            }

            int index = GetBindingIndex(action, bindingPart);
            if (index < 0)
            {
                continue;
            }

            action.ApplyBindingOverride(index, overridePath);
        }

        Debug.Log("Input overrides applied from file.");
    }
    
    /// <summary>
    /// Saves the current custom mapping on Background
    /// </summary>
    public async void SaveCustomMapping()
    {
        // Written by WriteMapping like the default file, so ResetToDefault can read either file
        // with LoadMapping.
        await customMapping.SaveAsync(WriteMapping);
    }

    /// <summary>
    /// Löscht custom mapping und benutzt default
    /// </summary>
    public void ResetToDefault()
    {
        // The custom file is deleted first so the defaults are still in effect on the next start,
        // even if the load below fails.
        if (customMapping.Exists)
            customMapping.Delete();

        if (!defaultMapping.Exists)
        {
            Debug.LogWarning("Default mapping does not exist.");
            return;
        }

        // Overrides are applied on a later frame through Update, not before this method returns.
        LoadMapping(defaultMapping);
        Debug.Log("Bindings reset to default.");
    }
    
    /// <summary>
    /// Start a rebinding process for a single (non-composite) action
    /// </summary>
    public void RebindAction(string actionName, string compositePart, Action onComplete = null)
    {
        if (playerInput == null || playerInput.actions == null)
        {
            Debug.LogError("PlayerInput oder Actions fehlen.");
            return;
        }

        var action = playerInput.actions.FindAction(actionName);
        if (action == null)
        {
            Debug.LogWarning($"Action '{actionName}' nicht gefunden im PlayerInput.");
            return;
        }

        int bindingIndex;

        if (string.IsNullOrEmpty(compositePart))
            bindingIndex = FindBindingIndex(action);
        else
            bindingIndex = FindCompositeBindingIndex(action, compositePart);

        if (bindingIndex == -1)
        {
            Debug.LogWarning($"Binding für '{compositePart ?? "default"}' in '{actionName}' nicht gefunden.");
            return;
        }

        bool wasEnabled = action.enabled;
        // The action is disabled during interactive rebinding and re-enabled on completion only if
        // it was enabled before.
        if (wasEnabled) action.Disable();

        var rebindingOperation = action.PerformInteractiveRebinding(bindingIndex)
            .WithTargetBinding(bindingIndex)
            .OnComplete(op =>
            {
                // Every completed rebind writes the whole custom file, including the current
                // sensitivity.
                op.Dispose();
                if (wasEnabled) action.Enable();

                SaveCustomMapping();
                onComplete?.Invoke();
            });

        rebindingOperation.Start();
    }

    /// <summary>
    /// Set and save the sensitivity
    /// </summary>
    public void SetMouseSensitivity(float ui, float camX, float camY)
    {
        inputSettings.SetSensitivity(ui, camX, camY);
        // Saving together with bindings means a sensitivity change also stores the current binding
        // overrides.
        SaveCustomMapping();
    }

    // ---------------------------------------------------------------
    // Helper
    // ---------------------------------------------------------------
    /// <summary>
    /// Returns the index of a binding that matches the given BindingPart
    /// </summary>
    private int GetBindingIndex(InputAction action, BindingPart part)
    {
        // Wenn BindingPart.None, wir suchen ein nicht‐geteiltes Binding
        string name = (part == BindingPart.None) ? null : part.ToString().ToLower();
        for (int i = 0; i < action.bindings.Count; i++)
        {
            var b = action.bindings[i];
            if (part == BindingPart.None && !b.isPartOfComposite)
                return i;
            if (part != BindingPart.None && b.isPartOfComposite && b.name == name)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Helper. Returns first non-composite binding or -1 if not found
    /// </summary>
    private int FindBindingIndex(InputAction action)
    {
        // For non-composite actions, first binding is normal
        for (int i = 0; i < action.bindings.Count; i++)
            if (!action.bindings[i].isPartOfComposite)
                return i;
        return -1;
    }

    /// <summary>
    /// Helper. Returns composite-part binding by name or -1 if not found
    /// </summary>
    private int FindCompositeBindingIndex(InputAction action, string partName)
    {
        for (int i = 0; i < action.bindings.Count; i++)
            if (action.bindings[i].isPartOfComposite && action.bindings[i].name == partName)
                return i;
        return -1;
    }
}
