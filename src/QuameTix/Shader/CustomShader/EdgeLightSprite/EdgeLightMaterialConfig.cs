/*
 * Stores one material per lighting style plus a list of names, and SetLightType puts the material
 * chosen by the enum onto a sprite renderer. Nothing changes unless both the renderer and the
 * chosen material slot are set.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "EdgeLightMaterialConfig", menuName = "EdgeLightMaterialConfig")]
public class EdgeLightMaterialConfig : ScriptableObject
{
    public enum LightTypeEnum
    {
        No,
        Main,
        NoEdge,
        LightSprite,
        ShadowSprite,
        Ground,
        Water,
    }

    [Header("现存材质")]
    public Material EdgeMaterial;
    public Material NoEdgeMaterial;
    public Material LightSpriteMaterial;
    public Material ShadowSpriteMaterial;
    public Material SpriteDefault;
    public Material GroundSpriteMaterial;
    public Material WaterMaterial;

    [Header("忽视物体名称")]
    public List<string> IgnoreNames = new List<string>();

    public void SetLightType(SpriteRenderer spriteRenderer, LightTypeEnum lightType)
    {
        // Unity's bool test treats an unassigned or destroyed renderer or material as false. If
        // the matching material slot is empty, no other branch matches, so the renderer keeps its
        // current material.
        if (spriteRenderer)
        {
            if (lightType == LightTypeEnum.Main && EdgeMaterial)
            {
                // sharedMaterial points the renderer at the asset itself, so any edit to that
                // material shows on every renderer using it.
                spriteRenderer.sharedMaterial = EdgeMaterial;
            }
            else if (lightType == LightTypeEnum.NoEdge && NoEdgeMaterial)
            {
                spriteRenderer.sharedMaterial = NoEdgeMaterial;
            }
            else if (lightType == LightTypeEnum.LightSprite && LightSpriteMaterial)
            {
                spriteRenderer.sharedMaterial = LightSpriteMaterial;
            }
            else if (lightType == LightTypeEnum.ShadowSprite && ShadowSpriteMaterial)
            {
                spriteRenderer.sharedMaterial = ShadowSpriteMaterial;
            }
            else if (lightType == LightTypeEnum.No && SpriteDefault)
            {
            }
            else if (lightType == LightTypeEnum.Ground && GroundSpriteMaterial)
            {
                spriteRenderer.sharedMaterial = GroundSpriteMaterial;
            }
            else if (lightType == LightTypeEnum.Water && WaterMaterial)
            {
                spriteRenderer.sharedMaterial = WaterMaterial;
            }
        }
    }
}
