/*
 * Declares an empty UIBase subclass that adds no members of its own.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using App.Common;
using IxraTor.Core;
using TableData;
using DG.Tweening;
using UnityEngine.EventSystems;

public class CityInfoWindow : UIBase
{
   
}
