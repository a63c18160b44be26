/*
 * Reads game state from the default ECS world at a fixed rate and exposes it in public fields: the
 * spawned count summed over all spawners, the number of sorted enemies, and the base health. Awake
 * sets the static instance and caches the persistent data path. Start creates the two queries and
 * finds the sorting system, which Update needs before it runs.
 */
using Unity.Entities;
using Unity.Transforms;
using Unity.Mathematics;
using UnityEngine;
using System.Threading.Tasks;
using Unity.Collections;

public class GameManager : MonoBehaviour
{
    [Space(30)]
    [Header("Performance")]
    public int refreshrate = 30;
    public int refreshrate_animation = 60;
    public int refreshrate_camera = 30;

    [SerializeField] private GameObject TimeManager;
    [SerializeField] private GameObject InteractionSystem;
    [SerializeField] private GameObject Inspector;
    [SerializeField] private GameObject Economy;
    [SerializeField] private UIManager UIManager;

    private EntityManager entityManager;
    private EnemySortingSystem trackingSystem;
    private EntityQuery spawnerQuery;
    private EntityQuery baseQuery;

    /// <summary>
    /// Reading locked also writes _locked, so the serialized field shows the value from the last
    /// read. It is true while UIManager is in use or on the main menu.
    /// </summary>
    public bool locked => _locked = UIManager.InUse() || UIManager.OnMainMenu;

    public static GameManager instance;

    private bool newGame;
    [SerializeField] private bool _locked;

    public float gravity;

    [Space(30)]
    [Header("World")]
    public int currentEnemiesSpawned;
    public int currentEnemies;
    public int baseHealth;

    [Space(30)]
    [Header("Player")]
    public Camera cam;

    private float timer;

    [Space(30)]
    public string persistentPath;

    private void Awake()
    {
        instance = this;
        persistentPath = Application.persistentDataPath;
    }

    private void Start()
    {
        entityManager = World.DefaultGameObjectInjectionWorld.EntityManager;

        // EntityQueries für Spawner und Base erstellen
        spawnerQuery = entityManager.CreateEntityQuery(ComponentType.ReadOnly<EnemySpawner>());
        baseQuery = entityManager.CreateEntityQuery(ComponentType.ReadOnly<Base>());

        trackingSystem = World.DefaultGameObjectInjectionWorld.GetExistingSystemManaged<EnemySortingSystem>();
    }

    private async void Update()
    {
        timer += Time.deltaTime;

        // Aktualisierung nur im definierten Intervall
        float interval = 1f / Mathf.Max(1, refreshrate); // Sicherstellen, dass nicht durch 0 geteilt wird
        // Example: refreshrate 30 gives an interval of about 0.033 s, so at 60 fps the state is
        // read about every other frame. A rate of 0 or less is treated as 1.
        if (timer < interval)
        {
            // Update is async void, so this await only finishes this call later; Unity still calls
            // Update every frame.
            await Task.Yield(); // Warte bis zum nächsten Frame
            return;
        }

        // The timer is reset to 0 instead of having the interval subtracted, so time past the
        // interval is dropped.
        timer = 0f; // Timer zurücksetzen

        // ---------------------------
        // Anzahl Spawner abfragen
        // ---------------------------
        int totalSpawned = 0;
        if (!spawnerQuery.IsEmptyIgnoreFilter)
        {
            NativeArray<EnemySpawner> spawners = spawnerQuery.ToComponentDataArray<EnemySpawner>(Allocator.Temp);
            for (int i = 0; i < spawners.Length; i++)
                totalSpawned += spawners[i].spawned;
            // The Temp array is disposed in the same frame it was allocated.
            spawners.Dispose();
        }
        currentEnemiesSpawned = totalSpawned;

        // ---------------------------
        // Lebende Gegner abfragen
        // ---------------------------
        currentEnemies = (trackingSystem != null && trackingSystem.SortedEnemies.IsCreated)
            ? trackingSystem.SortedEnemies.Length
            : 0;

        // ---------------------------
        // Basis-Health abfragen
        // ---------------------------
        if (!baseQuery.IsEmptyIgnoreFilter)
        {
            // GetSingletonEntity requires exactly one Base entity. With no base, baseHealth keeps
            // its last value.
            Entity baseEntity = baseQuery.GetSingletonEntity();
            Base baseData = entityManager.GetComponentData<Base>(baseEntity);
            baseHealth = baseData.health;
        }
    }
}
