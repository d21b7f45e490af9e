/*
 * Empty MonoBehaviour: attaching it adds no fields or behaviour.
 */
using DG.Tweening;
using IxraTor.Core;
using IxraTor.UI.Window;
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using Object = System.Object;

public class TriggerGizmosHelper : MonoBehaviour
{

}
