/*
 * Binds each configured display's panel, render texture, material and UIDocument together when the
 * component is enabled, then copies every render texture into its own Texture2D at a fixed rate.
 * The copy loop runs until OnDisable cancels its token.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using System.Threading;
using System.Threading.Tasks;


public class DisplayManager : MonoBehaviour
{
    [System.Serializable]
    public class DisplayTarget
    {
        public PanelSettings panel;
        public RenderTexture texture;
        public Material material;
        public UIDocument document;
        [HideInInspector] public Texture2D liveTexture; // für Kopie vom RT
    }

    [SerializeField]
    private List<DisplayTarget> displayTargets = new List<DisplayTarget>();

    [Tooltip("Anzahl Aktualisierungen pro Sekunde (0 = deaktiviert)")]
    [SerializeField] private float refreshRate = 30f; // z.B. 30 Hz


    // CancellationTokenSource statt Coroutine
    private CancellationTokenSource cancelToken;

    private void OnEnable()
    {
        // PanelSettings & Materials zuweisen
        foreach (var d in displayTargets)
        {
            if (d.panel != null && d.texture != null)
                d.panel.targetTexture = d.texture;

            if (d.material != null && d.texture != null)
                d.material.mainTexture = d.texture;

            if (d.document != null && d.panel != null)
                d.document.panelSettings = d.panel;

            // LiveTexture für Kopien erzeugen
            if (d.texture != null)
            {
                // The Texture2D from an earlier enable is destroyed before it is replaced; the new
                // one takes the render texture's size at enable time.
                if (d.liveTexture != null) Destroy(d.liveTexture); // the copy of the last enable
                d.liveTexture = new Texture2D(d.texture.width, d.texture.height, TextureFormat.RGBA32, false);
                d.liveTexture.Apply();
            }
        }

        // A rate of 0 or less starts no loop and creates no token.
        if (refreshRate > 0f)
        {
            // Each enable creates a new token source, and OnDisable cancels it.
            cancelToken = new CancellationTokenSource();
            StartRefreshLoop(cancelToken.Token);
        }
    }

    private void OnDisable()
    {
        cancelToken?.Cancel();
    }

    private async void StartRefreshLoop(CancellationToken token)
    {
        // Example: 30 Hz gives 33 ms and 7 Hz gives 143 ms.
        int delayMs = Mathf.RoundToInt(1000f / refreshRate);

        try
        {
            // Cancelling during Task.Delay throws OperationCanceledException, which ends the loop
            // through the catch below.
            while (!token.IsCancellationRequested)
            {
                await Task.Yield();
                // zuerst warten, damit UI Zeit hat zu zeichnen
                await Task.Delay(delayMs, token);

                foreach (var target in displayTargets)
                {
                    // Targets missing either texture are skipped. CopyTexture needs matching
                    // sizes, which holds only while the render texture keeps the size it had at
                    // enable.
                    if (target.texture == null || target.liveTexture == null) continue;

                    // Kopie vom RenderTexture auf Main Thread
                    Graphics.CopyTexture(target.texture, target.liveTexture);
                }
            }
        }
        catch (System.OperationCanceledException)
        {
            // Schleife beendet, Komponente deaktiviert
        }
    }
}
