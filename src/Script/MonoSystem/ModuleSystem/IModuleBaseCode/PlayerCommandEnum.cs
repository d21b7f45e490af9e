/*
 * Player command kinds, where None means no command and StopTravel halts travel.
 */
using UnityEngine;

public enum PlayerCommandEnum
{
    None,
    StopTravel
}
