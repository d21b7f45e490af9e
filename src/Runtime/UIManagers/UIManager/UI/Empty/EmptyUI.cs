/*
 * A UI screen type with no members beyond UIBase.
 */
using UnityEngine;

public class EmptyUI : IxraTor.Core.UIBase
{
}
