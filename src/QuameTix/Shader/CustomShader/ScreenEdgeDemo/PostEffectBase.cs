/*
 * Builds a runtime material from the shader on first read and caches it, for a component that must
 * sit on a camera.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// 需要后处理特效的角色都应该添加此脚本，
/// 这样才能获得屏幕后处理效果
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class PostEffectBase : MonoBehaviour
{
    [Header("后处理Shader")] public Shader shader;

    private Material _material;

    public Material material
    {
        get
        {
            // Unity's null check also catches a destroyed material. While the shader is missing or
            // unsupported, the result stays null and creation is retried on every read.
            if (_material == null)
            {
                _material = GenerateMaterial(shader);
            }
            return _material;
        }
    }

    protected Material GenerateMaterial(Shader shader)
    {
        if (shader == null || !shader.isSupported)
            return null;

        Material m = new Material(shader);
        // DontSave keeps this generated material out of saved scenes and out of unused-asset
        // unloading.
        m.hideFlags = HideFlags.DontSave;

        if (m)
            return m;
        return null;
    }
}
