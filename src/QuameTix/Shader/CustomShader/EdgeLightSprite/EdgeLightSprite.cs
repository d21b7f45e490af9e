/*
 * Applies an edge-light material type to sprite renderers and, each frame during play, passes the
 * sprite's rotation and flip state to its material. Awake either configures this renderer or
 * copies the component onto child renderers that lack one and whose names the config does not
 * ignore. LateUpdate then switches the rotation shader keyword.
 */
using UnityEngine;

public class EdgeLightSprite : MonoBehaviour
{
    [Header("效果类型")] public EdgeLightMaterialConfig.LightTypeEnum LightType;
    [Header("自动设置到子物体")] public bool EnableInChildren;

    public EdgeLightMaterialConfig EdgeLightMaterialConfig;

    private SpriteRenderer _spriteRenderer;


    // Use this for initialization
    void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        if (EnableInChildren)
        {
            // Includes inactive children and this object; this object is skipped below because it
            // already has the component.
            foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>(true))
            {
                if (!spriteRenderer.GetComponent<EdgeLightSprite>())
                {
                    if (!EdgeLightMaterialConfig.IgnoreNames.Contains(spriteRenderer.gameObject.name))
                    {
                        EdgeLightSprite edgeLightSprite = spriteRenderer.gameObject.AddComponent<EdgeLightSprite>();
                        edgeLightSprite.LightType = LightType;
                        edgeLightSprite.EdgeLightMaterialConfig = EdgeLightMaterialConfig;
                        // On an active object, the added component's Awake has already run with
                        // default fields, so the light type is applied here.
                        EdgeLightMaterialConfig?.SetLightType(spriteRenderer, LightType);
                    }
                }
            }
        }
        else
        {
            EdgeLightMaterialConfig?.SetLightType(_spriteRenderer, LightType);
        }
    }

    private void LateUpdate()
    {
        if (Application.isPlaying && _spriteRenderer)
        {
            // Example: lossyScale.x of -2 with flipX set gives x = 1, as the two flips cancel.
            Vector4 flipScale = new Vector4(Mathf.Sign(transform.lossyScale.x), Mathf.Sign(transform.lossyScale.y), 1, 1);
            if (_spriteRenderer.flipX)
            {
                flipScale.x = -flipScale.x;
            }
            if (_spriteRenderer.flipY)
            {
                flipScale.y = -flipScale.y;
            }
            
            if (transform.rotation != Quaternion.identity || flipScale != new Vector4(1, 1, 1, 1))
            {
                // Renderer.material gives this renderer its own material instance, so other
                // sprites keep their values.
                _spriteRenderer.material.SetMatrix("_Rotation", Matrix4x4.Rotate(transform.rotation));
                _spriteRenderer.material.SetVector("_FlipScale", flipScale);
                _spriteRenderer.material.EnableKeyword("ENABLE_ROTATION");
            }
            else
            {
                _spriteRenderer.material.DisableKeyword("ENABLE_ROTATION");
            }
        }
    }

    private void OnValidate()
    {
        // Reapplies the light type when it is edited in the inspector.
        EdgeLightMaterialConfig?.SetLightType(_spriteRenderer, LightType);
    }
}
