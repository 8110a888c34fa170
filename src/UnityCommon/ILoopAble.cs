/*
 * Interface for objects that Looper calls OnLoop on once per frame.
 */
namespace UnityCommon
{
    public interface ILoopAble
    {
        void OnLoop();
    }
}
