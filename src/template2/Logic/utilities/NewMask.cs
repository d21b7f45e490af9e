/*
 * Reverses Mask's raycast test, so the masked area only takes pointer events outside its
 * rectangle; when disabled, it lets every point through.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewMask : Mask
{
    public override bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        if (!isActiveAndEnabled)
            return true;
        var flag = !RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
        return flag;
    }
}
