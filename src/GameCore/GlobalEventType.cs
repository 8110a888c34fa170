/*
 * Names the global events that MsgDispatcher listeners subscribe to and senders raise.
 */
namespace GameCore
{
    public enum GlobalEventType
    {
        LUAMANAGER_LOAD_FINISH,
        APPLICATION_EVT_UPDATE_INITUI,
        LANDSPACE_FACTOR_CHANGE,
    }
}
