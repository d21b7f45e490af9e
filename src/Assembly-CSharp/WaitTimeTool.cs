/*
 * Sets its panel's y position to 10000 while a UI named WaitTime is open, and restores its saved
 * anchored position otherwise, checking again every frame.
 */
using UnityEngine;
using IxraTor.Core;
using IxraTor.Utilities;
using App.UI;

public class WaitTimeTool : UIBase
{
	private Vector3 Pos;

	private void Awake()
	{
		Pos = GetComponent<RectTransform>().anchoredPosition;
		ControlPos();
	}

	public override void OnDisplay(object arg)
	{
		ControlPos();
		base.OnDisplay(arg);
	}

	private void ControlPos()
	{
		if (MonoSingleton<UIManager>.Instance.FindUI("WaitTime"))
			GetComponent<RectTransform>().SetPositionY(10000);
		else
			GetComponent<RectTransform>().anchoredPosition = Pos;
	}

	private void Update()
    {
		ControlPos();
	}
}
