/*
 * Plain class holding one serialized integer infection rate.
 */
using IxraTor.Core;
using UnityEngine;

public class RegionBase
{
    [SerializeField] public int IncidenceOfInfection;  //感染率
}
