// Stand-in for Unity's Addressables loading by label (UnityEngine.AddressableAssets: Addressables, AssetLabelReference, InvalidKeyException); assets are registered in memory (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetLabelReference
    {
        [SerializeField] string m_LabelString;

        public string labelString { get => m_LabelString; set => m_LabelString = value; }
        public object RuntimeKey => m_LabelString ??= string.Empty;
    }

    public class InvalidKeyException : Exception
    {
        public object Key { get; }
        public Type Type { get; }
        public InvalidKeyException(object key, Type type)
            : base($"No Location found for Key={key}, Type={type}") { Key = key; Type = type; }
    }

    public static class Addressables
    {
        static readonly Dictionary<string, List<Object>> labels = new Dictionary<string, List<Object>>();

        // Stand-in only: puts an asset under a label, as the Addressables groups would.
        public static void Register(string label, Object asset)
        {
            if (string.IsNullOrEmpty(label)) throw new ArgumentException("A label is needed.", nameof(label));
            if (ReferenceEquals(asset, null)) throw new ArgumentNullException(nameof(asset));
            lock (labels)
            {
                if (!labels.TryGetValue(label, out var list)) labels[label] = list = new List<Object>();
                if (!list.Contains(asset)) list.Add(asset);
            }
        }

        internal static void EngineReset()
        {
            lock (labels) labels.Clear();
        }

        // Loads every asset of type T under the label (a string or an AssetLabelReference); completes on the next frame.
        public static AsyncOperationHandle<IList<T>> LoadAssetsAsync<T>(object key, Action<T> callback)
        {
            var op = new AsyncOperation<IList<T>>();
            object runtimeKey = key is AssetLabelReference r ? r.RuntimeKey : key;
            Engine.Post(() =>
            {
                List<T> found = null;
                if (runtimeKey is string label)
                    lock (labels)
                        if (labels.TryGetValue(label, out var list))
                            found = list.Where(a => a != null).OfType<T>().ToList();
                if (found == null || found.Count == 0)
                {
                    var e = new InvalidKeyException(runtimeKey, typeof(T));
                    Debug.LogError($"{e.GetType().FullName}: {e.Message}");
                    op.Finish(default, AsyncOperationStatus.Failed, e);
                    return;
                }
                if (callback != null)
                    foreach (var asset in found) callback(asset);
                op.Finish(found, AsyncOperationStatus.Succeeded, null);
            });
            return new AsyncOperationHandle<IList<T>>(op);
        }
    }
}
