/*
 * Plays the clock animation shown while the player waits. It is opened with a starting game time
 * and runs the hands from there up to the current game time, then closes itself. FixedUpdate steps
 * through a small state machine: it skips one step, runs a full garbage collection and unloads
 * unused assets, then advances a simulated minute counter until it passes the end time. It then
 * holds the final time for 0.3 s and destroys the object.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;
using IxraTor.Core;
using IxraTor.Utilities;
using IxraTor.Main;
using Debug = UnityEngine.Debug;
using Newtonsoft.Json;
using App.Common;
using App.Gameplay.Auto;
using App.UI;

public class WaitTime : UIBase
{
	/// <summary>
	/// Set true in OnDisplay and false just before Close, so it is true while a wait animation
	/// runs; being static, it is shared by every instance.
	/// </summary>
	public static bool TimeStreaming = false;
	[Tooltip("每隔多少秒刷新一次UI")]
	public float WaitTimeRate;

	public override int UILayer
	{
		get { return 8; }
	}

	private int StartTime;    //以当前状态为基础的完成程度，和以后的无关
	private int FinishTime;    //根据完成时间， 调整的速度
	public int Minutes;        //这里 和其它的 数据接口不同
	public int Hours;

	/// <计算时间相关>
	private GameDateTime startTime;     //休息/旅行开始时间
	private GameDateTime endTime;       //休息/旅行结束时间
	private float spendTime;            //设定度过的时间
	private float showLastTimeCounter;  //一定时间后关闭的计时器
	/// <summary>
	/// Current step of the FixedUpdate state machine; OnDisplay resets it to Wait1Sec.
	/// </summary>
	private WaitTimeState waitSec;
	public enum WaitTimeState
	{
		Wait1Sec, //脱离create界面执行WaitGC
		WaitGC,
		SpendTime,
		ShowLastTime
	}
	/// </计算时间相关>

	public override void OnDisplay(object args)
	{
		CollectObject();
		// args must be a GameDateTime or the cast throws; endTime is the real current time, so the
		// animation replays the span from the start up to now.
		startTime = (GameDateTime)args;
		endTime = GameMgr.Get<IGameTimer>().GetNow();
		spendTime = 0;
		// Sets the hands to the start time at once, before the first fixed step runs.
		Clock(GetNowTime().Hours, GetNowTime().Minutes);
		waitSec = WaitTimeState.Wait1Sec;

		TimeStreaming = true;
	}

	void FixedUpdate()
	{
		if (TimeStreaming)
		{
			switch (waitSec)
			{
				case WaitTimeState.Wait1Sec:
					waitSec = WaitTimeState.WaitGC;
					break;

				case WaitTimeState.WaitGC:
					Debug.Log($"[WaitTime]  Before SystemCollect, MonoSize:{Profiler.GetMonoUsedSizeLong() / 1024}kb MonoHeapSize:{Profiler.GetMonoHeapSizeLong() / 1024}kb");
					GameMgr.Get<IEventManager>().FullGC();
					Resources.UnloadUnusedAssets();
					GC.Collect();
					Debug.Log($"[WaitTime]  After SystemCollect, MonoSize:{Profiler.GetMonoUsedSizeLong() / 1024}kb MonoHeapSize:{Profiler.GetMonoHeapSizeLong() / 1024}kb");
					waitSec = WaitTimeState.SpendTime;
					break;

				case WaitTimeState.SpendTime:
					// Adds game minutes per step as fixedDeltaTime × 60 × rate; with 0.02 s and
					// rate 1 that is 1.2 minutes per step, or 60 game minutes per real second.
					spendTime += (Time.fixedDeltaTime * 60) * MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "TimeSpendRate", "Value");
					Clock(GetNowTime().Hours, GetNowTime().Minutes);
					// The test is strictly greater than, so the clock runs one rounded minute past
					// endTime before stopping.
					if (GetNowTime() > endTime)
					{
						showLastTimeCounter = 0.3f;
						waitSec = WaitTimeState.ShowLastTime;
					}
					break;

				case WaitTimeState.ShowLastTime:
					if (showLastTimeCounter > 0)
						showLastTimeCounter -= Time.fixedDeltaTime;
					else
					{
						TimeStreaming = false;
						Close();
					}
					break;

				default:
					break;
			}

		}
	}

	// 关闭组件
	private void Close()
	{
		StopCoroutine("TimeChange");
		Destroy(gameObject);
	}

	// 该协程已被弃用
	public IEnumerator TimeChange()
	{
		Get<Text>("Time").text = string.Empty;

		yield return 0;

		Debug.Log($"[WaitTime]  Before SystemCollect, MonoSize:{Profiler.GetMonoUsedSizeLong() / 1024}kb MonoHeapSize:{Profiler.GetMonoHeapSizeLong() / 1024}kb");
		GameMgr.Get<IEventManager>().FullGC();
		Resources.UnloadUnusedAssets();
		GC.Collect();
		Debug.Log($"[WaitTime]  After SystemCollect, MonoSize:{Profiler.GetMonoUsedSizeLong() / 1024}kb MonoHeapSize:{Profiler.GetMonoHeapSizeLong() / 1024}kb");

		TimeStreaming = true;
		int WaitTime = StartTime;
		while (WaitTime > FinishTime)
		{
			yield return new WaitForSeconds(0.1f / WaitTimeRate);
			var CurrentTime = GameMgr.Get<IGameTimer>().GetNow().TotalMinutes - WaitTime;
			CurrentTime = CurrentTime < 0 ? 0 : CurrentTime;

			Minutes = CurrentTime % 60;
			Hours = (CurrentTime - Minutes) / 60 % 24;

			Get<Text>("Time").text = $"{Hours}" + ":" + $"{((Minutes < 10) ? "0" : "")}" + $"{Minutes}" ?? "";

			WaitTime -= MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "TimeSpendRate", "Value");
			Clock(Hours, Minutes);
		}

		yield return new WaitForSeconds(0.3f);
		TimeStreaming = false;
		Close();
	}


	void Clock(int hour, int minute)
	{
		// Rotation is negative for clockwise: 6° per minute, and 30° per hour plus half a degree
		// per minute (integer division, so 45 → 22); 3:30 gives -90 - 15 = -105°.
		_gos["M"].GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, -minute * 6);
		_gos["H"].GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, -hour * 30 - minute / 2);
	}

	public GameDateTime GetNowTime()
	{
		// Rounds the fractional minutes so the clock and the end check work on whole minutes.
		return GameDateTime.ByMinutes(Mathf.RoundToInt(startTime.TotalMinutes + spendTime));
	}
}
