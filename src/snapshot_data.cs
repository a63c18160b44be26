using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Debug = UnityEngine.Debug;


/// <summary>
/// Measures the extent of this object's colliders by stepping thin overlap boxes outward along each
/// local axis direction in world space. Results land in Offset and Size, in world units.
/// </summary>
public class snapshot_data : MonoBehaviour
{

    [Tooltip("Maximum scan distance in world units.")]
    public float distance = 2f;                 // Maximum scan distance in world units.

    [Tooltip("Number of scanning steps for precision.")]
    public int steps = 200;                     // Number of scanning steps for precision.

    [Tooltip("Computed offset of the object relative to its local space.")]
    [SerializeField] [Space(16)]
    public Vector3 Offset;                      // Computed offset of the object relative to its local space.

    [Tooltip("Computed bounding size of the object.")]
    [SerializeField]
    public Vector3 Size;                        // Computed bounding size of the object.

    [Tooltip("Indicates whether the sizing process is currently running.")]
    public bool sizing = false;                 // Indicates whether the sizing process is currently running.

    [SerializeField]
    private Collider[] colliders;                       // All colliders found in the object hierarchy.

    public float scaling
    {
        // Length of one scan step. With the defaults, 2 / 200 = 0.01 units per step. A steps value
        // of zero would make this infinite.
        get => distance / steps;                        // Calculates the step size for scanning along a direction.
    }


    /// <summary>
    /// Runs the scan on every enable. Because this is async void, OnEnable returns before the scan
    /// finishes, and sizing stays true until it ends.
    /// </summary>
    async void OnEnable()
    {
        Debug.Log($"Starting sizing process for {gameObject.name}...");

        // Start a stopwatch to measure how long the process takes
        Stopwatch timer = Stopwatch.StartNew();

        // Run the spatial sizing algorithm
        await Sizing();

        timer.Stop();
        Debug.Log($"Sizing process completed for {gameObject.name} in {timer.ElapsedMilliseconds} ms.");
    }






    // ContextMenu

    [ContextMenu("TEST: Sizing")]
    async void Resize()
    {
        // Run the spatial sizing algorithm
        await Sizing();
    }


    // Main Function

    public async Task Sizing()
    {
        // Set for the whole scan so other code can tell that Offset and Size are not final yet.
        sizing = true;

        // The six directions run one after another, because each Cast is awaited before the next
        // starts. The order forward, back, up, down, right, left must match the index pairs used
        // below.
        int[] results = new int[6]
        {
            await Cast(Vector3.forward * scaling, (Vector3.forward * scaling) / 2, new Vector3(distance, distance, scaling)),
            await Cast(Vector3.back * scaling   , (Vector3.back * scaling   ) / 2, new Vector3(distance, distance, scaling)),
            await Cast(Vector3.up * scaling     , (Vector3.up * scaling     ) / 2, new Vector3(distance, scaling, distance)),
            await Cast(Vector3.down * scaling   , (Vector3.down * scaling   ) / 2, new Vector3(distance, scaling, distance)),
            await Cast(Vector3.right * scaling  , (Vector3.right * scaling  ) / 2, new Vector3(scaling, distance, distance)),
            await Cast(Vector3.left * scaling   , (Vector3.left * scaling   ) / 2, new Vector3(scaling, distance, distance)),
        };

        // Offset is the imbalance between opposite directions. For example, 30 steps forward and
        // 10 back at 0.01 gives an offset z of 0.2.
        Offset = new Vector3((results[4] - results[5]) * scaling, (results[2] - results[3]) * scaling, (results[0] - results[1]) * scaling);
        // Size is the sum of opposite directions. With the same 30 and 10 steps, size z is 0.4.
        Size   = new Vector3((results[4] + results[5]) * scaling, (results[2] + results[3]) * scaling, (results[0] + results[1]) * scaling);
        sizing = false;
    }


    // Casts boxes in all 6 directions from the object to detect spatial bounds

    async Task<int>Cast(Vector3 position, Vector3 corrector, Vector3 size)
    {
        // Repeats the inner scan, each pass starting where the last one stopped, until a pass adds
        // nothing. This lets the total exceed one pass of steps.
        int countering = 0;
        int previous = 0;
    
        while (true)
        {
            // The inner pass returns how many steps it added beyond countered, not an absolute
            // position.
            countering += await Cast(position, corrector, size, countering);
    
            if (countering == previous) break;
            previous = countering;
        }
    
        return countering;
    }
    
    
    
    /// <summary>
    /// Returns the number of occupied steps found, starting at step offset countered. Each pass
    /// scans at most steps slices, and it stops after three consecutive empty slices.
    /// </summary>
    async Task<int> Cast(Vector3 position, Vector3 corrector, Vector3 size, int countered)
    {
        int counter = 0;
        int fail = 0;
    
        // Integer division, so with steps = 200 these are 100 and 50. When steps is below 4,
        // quarterStep is 0.
        int midStep = (steps / 2);
        int quarterStep = (steps / 4);
    
        // Cache colliders if not already
        if (colliders == null || colliders.Length == 0)
            colliders = GetComponentsInChildren<Collider>();
        
        // Quick mid-distance check to skip far free space or too close
        Vector3 midPos = transform.position + (position * (midStep + countered)) + corrector;
        // The half extent is divided by 2.001 rather than 2. This shrinks the box slightly so that
        // neighbouring slices do not touch each other's edges. Only this object's own colliders
        // count as hits.
        bool midHit = Physics.OverlapBox(midPos, size / 2.001f).Any(hit => colliders.Any(c => c == hit));
    
        if (midHit)
        {
            // A hit at the midpoint assumes every step before it is occupied, and the fine scan
            // then resumes past it. Gaps inside the object are therefore not detected.
            counter += midStep;
            
            // Check box 25% closer
            Vector3 skipPos = transform.position + (position * (midStep + quarterStep + countered)) + corrector;
            if (Physics.OverlapBox(skipPos, size / 2.001f).Any(hit => colliders.Any(c => c == hit)))
                counter += quarterStep;
        }
        else // Nothing found at 50% distance, check closer instead to reduce distance
        {
            Vector3 skipPos = transform.position + (position * (quarterStep + countered)) + corrector;
            if (Physics.OverlapBox(skipPos, size / 2.001f).Any(hit => colliders.Any(c => c == hit)))
                counter += quarterStep;
        }
    
    
        // The loop starts past any skipped steps. The counter and countered values are added
        // together so the index stays absolute.
        for (int i = counter + countered; i < steps + countered; i++)
        {
            // Compute current scan position
            Vector3 castPos = transform.position + (position * i) + corrector;
    
            // Perform overlap check at this location
            Collider[] hits = Physics.OverlapBox(castPos, size / 2.001f);
    
            if (Array.Exists(hits, hit => colliders.Contains(hit)))
            {
                // Collider hit increases depth
                counter++;
                // Only consecutive misses count toward the stop, so a single gap does not end the
                // scan.
                fail = 0;
            }
            else
            {
                // If nothing hit multiple times in a row, break for performance
                if (++fail > 2) break;
            }
    
            // Yield to avoid freezing the main thread
            await Task.Yield();
        }
    
        return counter;
    }


    /// <summary>
    /// A synchronous variant usable outside play mode. It runs one linear pass per direction from
    /// step 0, with no midpoint skip and no repeated passes.
    /// </summary>
    public void Sizing_Editor()
    {
        sizing = true;
        
        int[] results = new int[6]
        {
            Cast_Editor(Vector3.forward * scaling, (Vector3.forward * scaling) / 2, new Vector3(distance, distance, scaling)),   //Forward
            Cast_Editor(Vector3.back * scaling   , (Vector3.back * scaling   ) / 2, new Vector3(distance, distance, scaling)),   //Backward
            Cast_Editor(Vector3.up * scaling     , (Vector3.up * scaling     ) / 2, new Vector3(distance, scaling, distance)),   //Up
            Cast_Editor(Vector3.down * scaling   , (Vector3.down * scaling   ) / 2, new Vector3(distance, scaling, distance)),   //Down
            Cast_Editor(Vector3.right * scaling  , (Vector3.right * scaling  ) / 2, new Vector3(scaling, distance, distance)),   //Right
            Cast_Editor(Vector3.left * scaling   , (Vector3.left * scaling   ) / 2, new Vector3(scaling, distance, distance)),   //Left
        };

        Offset = new Vector3((results[4] - results[5]) * scaling, (results[2] - results[3]) * scaling, (results[0] - results[1]) * scaling);
        Size   = new Vector3((results[4] + results[5]) * scaling, (results[2] + results[3]) * scaling, (results[0] + results[1]) * scaling);
        sizing = false;
    }
    
    /// <summary>
    /// Same stop rule as the async pass. The count is capped at steps, so an extent can never
    /// exceed distance.
    /// </summary>
    int Cast_Editor(Vector3 position, Vector3 corrector, Vector3 size)
    {
        int counter = 0;
        int fail = 0;

        if (colliders == null || colliders.Length == 0)
            colliders = GetComponentsInChildren<Collider>();

        for (int i = 0; i < steps; i++)
        {
            Vector3 castPos = transform.position + (position * i) + corrector;
            Collider[] hits = Physics.OverlapBox(castPos, size / 2.001f);
            if (Array.Exists(hits, hit => colliders.Contains(hit)))
            {
                counter++;
                fail = 0;
            }
            else if (++fail > 2) break;
        }

        return counter;
    }
}
