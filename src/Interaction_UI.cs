/*
 * Runs the interaction menu and its overlays through three UIDocuments: a button menu built from
 * an Interactable's interactions, a queued fading dialog line, and a progress bar. OnInteract
 * builds the menu only while Interaction_System reports no running interaction, and each button
 * runs its interaction and hides the menu. The dialog, fades and hide step are async loops that
 * yield once per frame and measure real time, so they ignore the time scale. The progress methods
 * share currentInteraction, progressBarUI and progressLabel, so ShowProgressDialog must run before
 * UpdateProgressUI, CancelProgress or HideProgressDialog use them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using static UnityEngine.UI.GridLayoutGroup;
using UI = UnityEngine.UIElements;

public class Interaction_UI : MonoBehaviour
{
    public static Interaction_UI instance;


    [SerializeField] private Interaction_Handle interactionHandle;
    [SerializeField] private UIDocument UI;   
    [SerializeField] private UIDocument Dialog;
    [SerializeField] private UIDocument ProgressBar;
    
    private bool dialog_token = false;
    private bool canceling;
    [SerializeField] private AnimationCurve DialogAlphaCurve;
    [SerializeField] private AnimationCurve ProgressBarFadeIn;
    [SerializeField] private AnimationCurve ProgressBarFadeOut;
    [SerializeField] private Gradient ProgressColorGradient;
    
    
    // Intern variable for UI Elements
    private ProgressBar progressBarUI;
    private Label progressLabel;
    private Interaction currentInteraction;
    
    private void Awake()
    {
        // Initialize runs before the singleton check, so a duplicate that is then destroyed still
        // deactivates the three documents it references.
        Initialize();
        if (instance == null)
            instance = this;
        else
        {
            Debug.LogError("Interaction_UI can only exist once.");
            Destroy(this);
        }
    }

    public void Initialize()
    {
        UI.gameObject.SetActive(false);
        Dialog.gameObject.SetActive(false);
        ProgressBar.gameObject.SetActive(false);
    }

    public async void OnInteract(InputAction.CallbackContext context)
    {
        // Input is ignored while a timed interaction runs; context.performed keeps the started and
        // canceled phases of the action from opening the menu.
        if (Interaction_System.instance.IsBusy()) return;
        if (context.performed)
        {
            UI_Create(interactionHandle.currentInteractable, Interaction_System.instance.keys);
            await Task.Yield();
        }
    }

    public async void UI_Create(Interactable inter, List<int> keys)
    {
        // Turning the UIDocument off and on rebuilds its tree from the source asset, so buttons
        // added by the last call are not kept.
        if(UI.gameObject.activeSelf)
            UI_Clear();

        UI.gameObject.SetActive(true);

        Label title = UI.rootVisualElement.Q<Label>("Title");
        // The title is the parent object's name, so the Interactable must sit on a child object.
        title.text = inter.transform.parent.name;

        foreach (var it in inter.Interactions)
        {
            Create_Button(inter.transform.parent.gameObject, it, keys);
        }

        // Focus waits one frame so the buttons just added are in the panel before the first Button
        // is focused.
        await Task.Yield();
        UI.rootVisualElement
            .Q<VisualElement>()
            .Q<Button>()
            .Focus();
    }

    private void UI_Clear()
    {
        UI.gameObject.SetActive(false);
        UI.gameObject.SetActive(true);
    }

    

    private void Create_Button(GameObject Item, Interaction Inter, List<int> keys)
    {
        // Only hidden interactions are skipped; locked ones without a matching key_id in keys, and
        // disabled ones, still get a button.
        if (Inter.state.HasFlag(Inter_State.hidden)) return;

        bool hasKey = keys.Contains(Inter.key_id);

        var root = UI.rootVisualElement;

        var container = root.Q<VisualElement>("Container");

        var new_Button = new Button();

        new_Button.name = Inter.Title;
        new_Button.text = Inter.Title;
        // The click handler checks no state flags; the classes below only change how the button is
        // styled.
        new_Button.RegisterCallback<ClickEvent>(evt =>
        {
            Inter.Execute(0, 0f, "");
            UI.gameObject.SetActive(false);
        });

        
        if (Inter.state.HasFlag(Inter_State.locked) && !hasKey)
        {
            new_Button.AddToClassList("inter-locked");
        }

        if (Inter.state.HasFlag(Inter_State.disabled))
            new_Button.AddToClassList("inter-disabled");

        container.Add(new_Button);
    }

    public async void Send_Dialog(string text, Dialog_Type type){
        
        // Dialogs queue here: the token is checked and set on the main thread between yields, so
        // only one waiting call proceeds when it clears.
        while( dialog_token )
            await Task.Yield();

        dialog_token = true;
        Dialog.gameObject.SetActive(true);
        Label label = Dialog.rootVisualElement.Q<Label>();
        label.text = text; 
        label.AddToClassList("inter-dialog-"+type.ToString());
        
        
        float timestamp = Time.realtimeSinceStartup;
        // The display lasts until the curve's last key; keys at 0, 0.5 and 2 give two seconds,
        // with opacity sampled from the curve each frame.
        float timing = DialogAlphaCurve.keys[DialogAlphaCurve.keys.Length-1].time;

        while(Time.realtimeSinceStartup < timing  + timestamp)
        {
            label.style.opacity = DialogAlphaCurve.Evaluate(Time.realtimeSinceStartup - timestamp);      
            await Task.Yield();        
        }

        Dialog.gameObject.SetActive(false);

        dialog_token = false;
    }
    
     public void ShowProgressDialog(Interaction interaction)
    {
        currentInteraction = interaction;
            
        // Ativar o dialog
        ProgressBar.gameObject.SetActive(true);
        
        // Encontrar a barra de progresso
        progressBarUI = ProgressBar.rootVisualElement.Q<ProgressBar>();
        progressLabel = progressBarUI.Q<Label>("Text");
        // Definir o texto inicial
        progressLabel.text = !string.IsNullOrEmpty(interaction.info_text.progressBar) ? 
            interaction.info_text.progressBar : "Progressing...";
        
        // Animar entrada
        FadeInProgressBar();
    }

    public void UpdateProgressUI(float progressValue)
    {
        // Updates that arrive before ShowProgressDialog are ignored.
        if (currentInteraction == null) return;
        
        // Define a porcentagem arredondada
        string progressText = !string.IsNullOrEmpty(currentInteraction.info_text.progressBar) ? 
            currentInteraction.info_text.progressBar : $"Progress: {Mathf.Round(progressValue)}%";

        // Atualiza a UI
        progressBarUI.value = progressValue;
        progressLabel.text = progressText;
        
        // Alterar a cor da própria barra de progresso
        var progressFill = progressBarUI.Q<VisualElement>("", "unity-progress-bar__progress");
        // Progress is expected on a 0–100 scale, as Interaction_System sends it, so 50 samples the
        // middle of the gradient.
        progressFill.style.backgroundColor = ProgressColorGradient.Evaluate(progressValue/100);
    }

    public async Task HideProgressDialog(bool completed)
    {
        // Atualizar o texto final
        if (currentInteraction != null)
        {
            string completionText;
            
            if(completed) {
                completionText = !string.IsNullOrEmpty(currentInteraction.info_text.completion) ? 
                    currentInteraction.info_text.completion : "Completed!";
            } else {
                completionText = !string.IsNullOrEmpty(currentInteraction.info_text.cancel) ? 
                    currentInteraction.info_text.cancel : "Canceled!";
            }
            
            progressLabel.text = completionText;
        }
        
        // Animar saída
        await FadeOutProgressBar();
        
        // Pequeno delay para visualizar o estado final
        await Task.Delay(50);
        
        // Desativar o dialog
        ProgressBar.gameObject.SetActive(false);
    }

    public void CancelProgress()
    {
        canceling = true;
        
        if (currentInteraction != null)
        {
            // The bar stays visible here; HideProgressDialog(false) later replaces this text with
            // the cancel text.
            string cancelingText = !string.IsNullOrEmpty(currentInteraction.info_text.canceling) ? 
                currentInteraction.info_text.canceling : "Canceling...";
                
            progressLabel.text = cancelingText;
        }
    }

    /// <summary>
    /// As async void, this lets ShowProgressDialog return while the fade still runs, whereas the
    /// fade-out returns a Task that HideProgressDialog awaits.
    /// </summary>
    private async void FadeInProgressBar()
    {
        // With an empty curve the fade is skipped and the opacity keeps its current value.
        if (ProgressBarFadeIn.length == 0) return;
        
        float startTime = Time.realtimeSinceStartup;
        float duration = ProgressBarFadeIn.keys[ProgressBarFadeIn.length - 1].time;
        
        while (Time.realtimeSinceStartup < startTime + duration)
        {
            float alpha = ProgressBarFadeIn.Evaluate(Time.realtimeSinceStartup - startTime);
            progressBarUI.style.opacity = alpha;
            await Task.Yield();
        }
    }

    private async Task FadeOutProgressBar()
    {
        if (ProgressBarFadeOut.length == 0) return;
        
        float startTime = Time.realtimeSinceStartup;
        // The fade lasts until the curve's last key, and only after it does HideProgressDialog
        // wait 50 ms and deactivate the document.
        float duration = ProgressBarFadeOut.keys[ProgressBarFadeOut.length - 1].time;
        
        while (Time.realtimeSinceStartup < startTime + duration)
        {
            float alpha = ProgressBarFadeOut.Evaluate(Time.realtimeSinceStartup - startTime);
            progressBarUI.style.opacity = alpha;
            await Task.Yield();
        }
    }
}
