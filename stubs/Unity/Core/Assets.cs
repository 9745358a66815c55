// Stands in for Unity's asset loading: Resources, Addressables, prefab placeholders (see Placeholder.cs).
namespace UnityEngine
{
    internal static class Assets
    {
        internal static void Reset() { }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent) => throw new System.NotImplementedException();
    }
}
