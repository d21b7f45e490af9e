/*
 * Declares a contract for logic objects that return an expression string and a description string.
 */
using UnityEngine;

namespace EventLogicSystem
{
    public interface ILogicBaseObj
    {
        string GetExpression();

        string GetDescription();
    }
}
