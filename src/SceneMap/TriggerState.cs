/*
 * Lists the states a trigger can be in, from outside through enter, inside and leave to dead.
 */
namespace SceneMap
{
    public enum TriggerState
    {
        Other,
        OutSide,
        Enter,
        Inside,
        Leave,
        Dead,
    }
}
