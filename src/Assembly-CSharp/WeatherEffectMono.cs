/*
 * Plays the child particle systems while the current weather is one of the target types, and stops
 * them otherwise. Awake caches the particle systems and the weather source, then subscribes to
 * weather-change messages. OnEnable re-applies the current weather, and both paths go through
 * HandleWeather, which starts playback (optionally after a delay, via a coroutine) or stops it.
 * _active and the coroutine handle record whether playback is on or pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IxraTor.Utilities;
using IxraTor.Core;
using System;
public class WeatherEffectMono : MonoBehaviour
{
	[Header("生效天气")]
	public List<WeatherMono.WeatherType> Targets = new List<WeatherMono.WeatherType>() { WeatherMono.WeatherType.Normal };
	[Header("延时显示时间")]
	public float DelayEnableSec = 0f;

	ParticleSystem[] _childrenParticleSystems;
	WeatherMono _weatherMono;
	Coroutine coroutine;
	private bool _active = false;


	void Awake()
	{
		_childrenParticleSystems = GetComponentsInChildren<ParticleSystem>();
		_weatherMono = FindObjectOfType<WeatherMono>();

		Singleton<MessageManager>.Instance.Get<WeatherMsg>().RegisterHandler(WeatherMsg.ChangeWeather, OnWeatherChange);
	}

	void OnWeatherChange(object sender, EventArgs e)
	{
		HandleWeather(((WeatherArgs)e).New);
	}

	void OnEnable()
	{
		// Stopping first resets any playing or pending state before the current weather is applied
		// again.
		Stop();
		HandleWeather(_weatherMono.CurrentType);
	}

	/// <summary>
	/// Returns true only when a play is started or scheduled. A matching type while already active,
	/// or any stop, returns false.
	/// </summary>
	public bool HandleWeather(WeatherMono.WeatherType type)
	{
		if (Targets.Contains(type))
		{
			if (!_active)
			{
				Play(DelayEnableSec);
				return true;
			}
		}
		else
		{
			// Checking the coroutine also catches a delayed start that has not yet set _active.
			if (_active || coroutine != null)
			{
				Stop();
			}
		}

		return false;
	}

	private void Play(float delayEnableSec)
	{
		if (delayEnableSec == 0)
		{
			Play();
		}
		else
		{
			coroutine = StartCoroutine(PlayDelay(delayEnableSec));
		}
	}

	IEnumerator PlayDelay(float delayEnableSec)
	{
		if (delayEnableSec > 0)
		{
			yield return new WaitForSeconds(delayEnableSec);
		}
		Play();
		yield return 0;
	}

	private void Play()
	{
		_active = true;
		if (_childrenParticleSystems.Length == 0)
		{
			return;
		}

		foreach (var t in _childrenParticleSystems)
		{
			if (t != null)
			{
				t.Play();
			}
		}
	}

	void OnDisable()
	{
		Stop();
	}

	void OnDestroy()
	{
		Singleton<MessageManager>.Instance.Get<WeatherMsg>().RemoveAbout(this);
	}

	private void Stop()
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
		}

		_active = false;
		if (_childrenParticleSystems.Length == 0)
		{
			return;
		}

		foreach (var t in _childrenParticleSystems)
		{
			// Only particle systems whose objects are active in the hierarchy are stopped.
			if (t != null && t.gameObject != null && t.gameObject.activeInHierarchy)
			{
				t.Stop();
			}
		}
	}
}
