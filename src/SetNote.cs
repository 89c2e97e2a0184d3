using UnityEngine;

/// <summary>
/// Puts a note skin on the gameplay renderer's keys; null keeps the scene's own key texture.
/// </summary>
public static class SetNote
{
    public static void Apply(Texture2D skin)
    {
        LineGameVis gameVis = Object.FindObjectOfType<LineGameVis>();
        if (skin != null)
        {
            gameVis.keyMeshTexture = skin;
        }
        gameVis.SetKeyMaterialV1();
    }
}
