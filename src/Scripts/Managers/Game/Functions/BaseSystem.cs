/*
 * Declares BaseSystem as an empty class with no fields or methods, so it holds no state and does
 * nothing on its own.
 */
using Newtonsoft.Json;
using IxraTor.Utilities;
using DG.Tweening;
using BehaviorDesigner.Runtime;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;
using IxraTor.Core;
using App.Common;
using RoomCleaning;
using DigitalRuby.RainMaker;
using Application = UnityEngine.Application;
using SmartCrane;
using TaskSystem;
using UnityEngine.AI;

public class BaseSystem
{
}
