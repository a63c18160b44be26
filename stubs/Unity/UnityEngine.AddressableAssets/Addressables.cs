// Stand-in for Unity's Addressables loading by label and AssetLabelReference (UnityEngine.AddressableAssets); assets are registered in memory (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets;

[Serializable]
public class AssetLabelReference
{
    public string labelString;
}

public static class Addressables
{
    static readonly Dictionary<string, List<Object>> labels = new();

    // Stand-in only: puts an asset under a label, as the Addressables groups would.
    public static void Register(string label, Object asset)
    {
        if (!labels.TryGetValue(label, out var list)) labels[label] = list = new();
        if (!list.Contains(asset)) list.Add(asset);
    }

    internal static void EngineReset() => labels.Clear();

    // Loads every asset of type T under the label (a string or an AssetLabelReference) on the next frame; fails when there is none.
    public static AsyncOperationHandle<IList<T>> LoadAssetsAsync<T>(object key, Action<T> callback)
    {
        var op = new Operation<IList<T>>();
        if (key is AssetLabelReference r) key = r.labelString ?? "";
        Engine.Post(() =>
        {
            var found = key is string label && labels.TryGetValue(label, out var list) ? list.Where(a => a != null).OfType<T>().ToList() : new List<T>();
            if (found.Count == 0)
            {
                Debug.LogError($"UnityEngine.AddressableAssets.InvalidKeyException: No Location found for Key={key}, Type={typeof(T)}");
                op.Finish(default, AsyncOperationStatus.Failed);
                return;
            }
            if (callback != null) found.ForEach(callback);
            op.Finish(found, AsyncOperationStatus.Succeeded);
        });
        return new(op);
    }

    // Releases what the load holds: the handle is no longer valid.
    public static void Release<T>(AsyncOperationHandle<T> handle) => handle.Release();
}
