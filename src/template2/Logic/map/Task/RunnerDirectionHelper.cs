/*
 * Each LateUpdate in which the object has moved, it shows the sprite from RunnerDirection that
 * matches its direction of movement.
 */
using UnityEngine;
using UnityEngine.UI;

public class RunnerDirectionHelper : MonoBehaviour
{
    [Header("多方向行走图")]
    public Sprite[] RunnerDirection;

    Vector3 _lastPosition;

    void Start()
    {

    }

    private void LateUpdate()
    {
        if (transform.position != _lastPosition)
        {
            Vector3 dir = transform.position - _lastPosition;

            // The angle is shifted by a quarter of π, wrapped into [0, 2π) and split into equal
            // sectors. With 8 sprites, moving right gives 0.25π/0.25π = 1, and moving up gives
            // 0.75π/0.25π = 3.
            int spriteCount = Mathf.FloorToInt(((Mathf.Atan2(dir.y, dir.x) + 2.25f * Mathf.PI) % (2 * Mathf.PI)) / (2 * Mathf.PI / RunnerDirection.Length));

            GetComponent<SpriteRenderer>().sprite = RunnerDirection[spriteCount];

            // _lastPosition starts at the zero vector, so the first move is measured from the
            // origin.
            _lastPosition = transform.position;
        }
    }
}
