/*
 * Shows a timed bubble. OnDisplay places it at the given position with an image and optional text,
 * then a coroutine closes the panel after ShowTime seconds.
 */
using System.Collections;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 对话气泡：在指定位置显示一张图（和一句话），过一会儿自己关闭
/// </summary>
public class PlotUI : UIBase
{
    public class PlotUIArg
    {
        /// <summary>
        /// 图片的资源路径
        /// </summary>
        public string Image;

        /// <summary>
        /// 气泡里的话，"null"为没有
        /// </summary>
        public string Text;

        public Vector3 Position;

        public PlotUIArg(string image, string text, Vector3 position)
        {
            Image = image;
            Text = text;
            Position = position;
        }
    }

    /// <summary>
    /// 气泡显示的秒数
    /// </summary>
    private const float ShowTime = 2f;

    public override int UILayer => (int)UIManager.UIFrame.Middle;

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        PlotUIArg arg = args as PlotUIArg;
        // Without a PlotUIArg, the panel keeps whatever it showed before and no close timer is
        // started.
        if (arg == null)
        {
            return;
        }
        _gos["Bubble"].transform.position = arg.Position;
        Get<Image>("Image").sprite = Singleton<ResourceManager>.Instance.Load<Sprite>(arg.Image);
        // Both an empty string and the literal text "null" hide the text line.
        bool hasText = !string.IsNullOrEmpty(arg.Text) && arg.Text != "null";
        _gos["Text"].SetActive(hasText);
        if (hasText)
        {
            Get<Text>("Text").text = arg.Text;
        }
        // Stopping the old coroutine first means a bubble shown again restarts its two-second
        // countdown instead of being closed early by the earlier timer.
        StopAllCoroutines();
        StartCoroutine(CloseLater());
    }

    private IEnumerator CloseLater()
    {
        yield return new WaitForSeconds(ShowTime);
        MonoSingleton<UIManager>.Instance.Close(this);
    }
}
