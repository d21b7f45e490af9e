/*
 * Draws the region's circle as a wire sphere in the editor, with a color picked from substrings of
 * its appearance name.
 */
using UnityEngine;

[EditorName("参数区域")]
public class TriggerRegionMono : TypeMono<TriggerRegion>
{
    void OnDrawGizmos()
    {
        var collideMono = this.GetComponent<CircleCollideMono>();
        if (collideMono != null && SceneViewContains(collideMono.Data.Position, Vector3.one * collideMono.Data.Radius))
        {
            // The first substring that matches wins, so order matters. UndergroundVolcano is
            // checked before Volcano and gets its own color, and an InfectedArea name takes the
            // first branch. Names with no match get pale yellow.
            if (Data.AppearanceName.Contains("Infected"))
                Gizmos.color = new Color(1, 0, 0, 0.2f);
            else if (Data.AppearanceName.Contains("High"))
                Gizmos.color = new Color(1, 0, 0, 0.5f);
            else if (Data.AppearanceName.Contains("Wasteland"))
                Gizmos.color = new Color(0.9f, 0.6f, 0, 0.2f);
            else if (Data.AppearanceName.Contains("Snow"))
                Gizmos.color = new Color(0.9f, 0.9f, 0.9f, 0.5f);
            else if (Data.AppearanceName.Contains("Mush"))
                Gizmos.color = new Color(0, 0.8f, 0, 0.5f);
            else if (Data.AppearanceName.Contains("Swamp"))
                Gizmos.color = new Color(0, 1, 0.8f, 0.5f);
            else if (Data.AppearanceName.Contains("Forest"))
                Gizmos.color = new Color(0.25f, 0.5f, 0.25f, 0.5f);
            else if (Data.AppearanceName.Contains("UndergroundRockArea"))
                Gizmos.color = new Color(0.46f, 0.33f, 0.09f, 0.8f);
            else if (Data.AppearanceName.Contains("UndergroundGlacier"))
                Gizmos.color = new Color(0.39f, 0.58f, 0.93f, 1);
            else if (Data.AppearanceName.Contains("UndergroundVolcano"))
                Gizmos.color = new Color(0.7f, 0.13f, 0.13f, 1);
            else if (Data.AppearanceName.Contains("UndergroundSwamp"))
                Gizmos.color = new Color(0, 0.8f, 0, 0.5f);
            else if (Data.AppearanceName.Contains("UndergroundKarst"))
                Gizmos.color = new Color(0, 0.8f, 0, 0.5f);
            else if (Data.AppearanceName.Contains("IceField"))
                Gizmos.color = new Color(0.39f, 0.58f, 0.93f, 0.8f);
            else if (Data.AppearanceName.Contains("Volcano"))
                Gizmos.color = new Color(0.7f, 0.13f, 0.13f, 0.8f);
            else if (Data.AppearanceName.Contains("Underground"))
                Gizmos.color = new Color(0.8f, 0.8f, 0.5f, 0.2f);
            else
                Gizmos.color = new Color(1, 0.9f, 0.4f, 0.5f);

            // The sphere's radius is the collider radius itself, while the player event gizmo uses
            // a cube scaled by 1.4.
            Gizmos.DrawWireSphere(collideMono.Data.Position, (float)collideMono.Data.Radius);
        }
    }
}
