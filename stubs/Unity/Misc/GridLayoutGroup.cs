// Stand-in for Unity's UnityEngine.UI.GridLayoutGroup, empty: the game only names it in a `using static` (engine stand-in written for this project, not Unity's code).
namespace UnityEngine.UI;

public class GridLayoutGroup { }
