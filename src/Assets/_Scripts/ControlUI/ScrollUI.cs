/*
 * Scrolls its content back and forth along one axis when the content is larger than this rect,
 * pausing at each end. LateUpdate sets the velocity each frame before the base update moves the
 * content, then checks the normalized position to reverse direction and start the pause. The
 * running, runningDir and runningCounter fields carry this state between frames.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

[ExecuteAlways]
[DisallowMultipleComponent, SelectionBase]
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(RectMask2D))]
public class ScrollUI : ScrollRect
{
    //試合スクロール

    [SerializeField]
    private bool m_VerticalAxis;
    [SerializeField]
    private float m_Speed = 50;

    [SerializeField]
    private float m_StayTime = 2f;

    private bool running = false;
    private bool runningDir = false;
    private float runningCounter = 0f;
    /// <summary>
    /// Also sets the ScrollRect vertical and horizontal flags, so only the chosen axis scrolls.
    /// </summary>
    public bool verticalAxis { get { return m_VerticalAxis; } set { m_VerticalAxis = value; vertical = value; horizontal = !value; } }
    public float speed { get { return m_Speed; } set { m_Speed = value; } }
    public float stayTime { get { return m_StayTime; } set { m_StayTime = value; } }

    protected override void OnEnable()
    {
        base.OnEnable();

        // The component's own rect acts as the viewport, clipped by the required RectMask2D.
        viewport = GetComponent<RectTransform>();
        verticalAxis = m_VerticalAxis;
    }

    protected override void LateUpdate()
    {
        if (content != null)
        {
            // Auto-scroll runs only when the content is larger than this rect along the axis;
            // otherwise the plain base update runs.
            if (m_VerticalAxis ? ((transform as RectTransform).rect.height < content.rect.height) : ((transform as RectTransform).rect.width < content.rect.width))
            {
                if (running)
                {
                    velocity = (m_VerticalAxis ? new Vector2(0f, m_Speed) : new Vector2(m_Speed, 0f)) * (runningDir ? 1 : -1);
                }
                else
                {
                    velocity = Vector2.zero;
                }
                base.LateUpdate();
                if (running)
                {
                    Vector2 pos = normalizedPosition;
                    // Moving with negative velocity ends at normalized position 1; moving with
                    // positive velocity ends at 0.
                    if (((runningDir == false) && (pos[m_VerticalAxis ? 1 : 0] >= 1)) ||
                        ((runningDir == true) && (pos[m_VerticalAxis ? 1 : 0] <= 0)))
                    {
                        running = false;
                        runningDir = !runningDir;
                        runningCounter = m_StayTime;
                    }
                }
                else
                {
                    // The pause uses unscaled time, so Time.timeScale does not affect it.
                    if (runningCounter > 0f)
                    {
                        runningCounter -= Time.unscaledDeltaTime;
                    }
                    else
                    {
                        running = true;
                    }
                }
                return;
            }
        }
        base.LateUpdate();
    }

    //オーバーライドしてスクロールさせなくする
    public override void OnBeginDrag(PointerEventData eventData)
    {
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
    }

    public override void OnDrag(PointerEventData eventData)
    {
    }
}
