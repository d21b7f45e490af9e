// Stand-in for UnityEngine.RectTransformUtility: screen points against a RectTransform in screen space.
namespace UnityEngine
{
    /// <summary>Screen-point tests against a RectTransform, from its position, size and scale (no camera: screen space).</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return rect.rect.Contains(rect.InverseTransformPoint(screenPoint));
        }
    }
}
