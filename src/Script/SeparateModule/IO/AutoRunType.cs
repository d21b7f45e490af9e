/*
 * Auto-run modes: none, random, or when a condition is true.
 */
namespace EventLogicSystem
{
    public enum AutoRunType
    {
        Non,
        Random,
        ConditionIsTrue
    }
}
