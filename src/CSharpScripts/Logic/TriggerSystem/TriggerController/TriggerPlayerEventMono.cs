/*
 * Draws a white wire cube in the editor, with sides 1.4 times the circle collider's radius, and
 * only when that cube falls within the scene view.
 */
using UnityEngine;

[EditorName("玩家触发事件行为")]
public class TriggerPlayerEventMono : TypeMono<TriggerPlayerEvent>
{
    void OnDrawGizmos()
    {
        var collideMono = this.GetComponent<CircleCollideMono>();
        if (collideMono != null && SceneViewContains(collideMono.Data.Position, Vector3.one * collideMono.Data.Radius * 0.7f * 2))
        {
            Gizmos.color = Color.white;
            Gizmos.DrawWireCube(collideMono.Data.Position, Vector3.one * collideMono.Data.Radius * 0.7f * 2);
        }
    }
}
