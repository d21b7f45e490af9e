/*
 * An editor and play component that fills in a missing player event controller and a missing
 * runner AI on Start. Each Update it keeps a runner component on the same object, with that
 * runner's position taken from the circle collider.
 */
using UnityEngine;

[EditorName("可移动区域")]
[ExecuteInEditMode]
public class TriggerRunnerEventMono : TypeMono<TriggerRunnerEvent>
{
    private void Start()
    {
        if (Data.originController == null)
        {
            Data.originController = new TriggerPlayerEvent();
        }

        if (Data.runnerAI == null)
        {
            Data.runnerAI = new SimpleMoveRunnerAI();
        }
    }

    void Update()
    {
        var col = GetComponent<CircleCollideMono>();
        // With a runner present, its id and runner data are copied into Data and it is moved to
        // the collider's position.
        if (TryGetComponent<TriggerRunnerMono>(out var runner))
        {
            Data.runnerId = runner.Data.Id;
            runner.Data.Position = col.Data.Position;
            Data.runner = runner.Data;
        }
        else
        {
            // A runner stored in Data is reused when the component is first added, so its id and
            // points carry over. Data.runner itself is set on the next Update.
            var monoRunner = gameObject.AddComponent<TriggerRunnerMono>();
            if (Data.runner != null)
            {
                monoRunner.Data = Data.runner;
            }

            Data.runnerId = monoRunner.Data.Id;
            monoRunner.Data.Position = col.Data.Position;
        }
    }

    void OnDrawGizmos()
    {
        var collideMono = this.GetComponent<CircleCollideMono>();
        if (collideMono != null && SceneViewContains(collideMono.Data.Position, Vector3.one * collideMono.Data.Radius))
        {
            // A green sphere shows the AI's radius and a dark red one shows the collider radius.
            var v3 = Data.runnerAI as SimpleMoveRunnerAI;
            if (v3 != null)
            {
                Gizmos.color = new Color(0.2f, 0.5f, 0, 1f);
                Gizmos.DrawWireSphere(collideMono.Data.Position, v3.radius);
            }

            Gizmos.color = new Color(0.5f, 0.1f, 0f, 1f);
            Gizmos.DrawWireSphere(collideMono.Data.Position, (float)collideMono.Data.Radius);
        }
    }
}
