// The stand-in player loop's calls into the other engine parts (physics, ECS, input, addressables, display).
namespace UnityEngine
{
    internal static class EngineHooks
    {
        internal static void Reset()
        {
            Unity.Entities.World.EngineReset();
            UnityEngine.InputSystem.InputSystem.EngineReset();
            UnityEngine.AddressableAssets.Addressables.EngineReset();
            Screen.ResetDisplay();
            RenderTexture.active = null;
        }

        internal static void AfterFixedUpdate() => Physics.EngineStep();

        internal static void AfterUpdate() => Unity.Entities.World.EngineUpdate();
    }
}
