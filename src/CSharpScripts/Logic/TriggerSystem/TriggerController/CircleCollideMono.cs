/// <summary>
/// Declares an empty TypeMono specialisation for CircleCollide, labelled in the editor through
/// EditorName.
/// </summary>
[EditorName("圆形")]
public class CircleCollideMono : TypeMono<CircleCollide>
{
}
