// The host's part: the object holding the patch test buttons.
using UnityEngine;

public static partial class Scenes
{
    public static PatchSample2 PatchSample()
    {
        return new GameObject("PatchSample").AddComponent<PatchSample2>();
    }
}
