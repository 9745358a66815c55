/*
 * Blits each rendered camera image through material, even in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PostTest1 : MonoBehaviour
{
    public Material material;
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, material);
    }
}
