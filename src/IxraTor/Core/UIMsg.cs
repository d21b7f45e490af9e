/*
 * Lists the UI message kinds for warehouse and city info updates.
 */
using UnityEngine;

namespace IxraTor.Core
{
    public enum UIMsg
    {
        UpdateWareHouse, UpdateCityInfo
    }
}
