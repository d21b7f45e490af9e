/*
 * Declares a hint check refresh and a getter for hint data.
 */
using UnityEngine;

public interface IToturialManager
{
    void UpdateCheckTheHint();
    ToturialData GetHintData();
}
