/*
 * Lists two player commands: accepting a mission and stopping the car.
 */
using UnityEngine;

public enum PlayerCommand
{
    AcceptMission,
    StopCar
}
