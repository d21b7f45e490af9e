/*
 * Fades the attached sprite as the camera named "Map Camera" zooms out: alpha is 1 up to Startsize
 * and falls linearly to 0 at Endsize. It is recomputed only when the orthographic size changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (SpriteRenderer))]
public class MosaicHelper : MonoBehaviour
{
}

public class SpriteTransparenter : MonoBehaviour
{
  public float Startsize;
  public float Endsize;
  private UnityEngine.Camera MapCamera;
  private float Tempsize;

  public void OnEnable()
  {
    this.MapCamera = GameObject.Find("Map Camera").GetComponent<UnityEngine.Camera>();
    this.Tempsize = this.MapCamera.orthographicSize;
    this.SetSprite(1f);
  }

  /// <summary>
  /// With Startsize 10, Endsize 20 and size 15, alpha is 1 - 5/10 = 0.5.
  /// </summary>
  public void Update()
  {
    if ((double) this.Tempsize == (double) this.MapCamera.orthographicSize)
      return;
    this.Tempsize = this.MapCamera.orthographicSize;
    if ((double) this.Tempsize > (double) this.Startsize)
      this.SetSprite(Mathf.Clamp01(1f - (this.Tempsize - this.Startsize) / (this.Endsize - this.Startsize)));
    else
      this.SetSprite(1f);
  }

  private void SetSprite(float alph)
  {
    SpriteRenderer component = this.GetComponent<SpriteRenderer>();
    component.color = new Color(component.color.r, component.color.g, component.color.b, alph);
  }
}
