/*
 * A chat message with a counter that Retain and Release move by one; nothing here acts when it
 * reaches zero.
 */
namespace Framework
{
    /// <summary>
    /// 一条聊天消息，被聊天框引用时计数。
    /// </summary>
    public class ChatStruct
    {
        public string msg;
        public int channelID;
        public ChatActorInfo actorInfo;
        public int refCount;

        public void Retain()
        {
            refCount++;
        }

        public void Release()
        {
            refCount--;
        }
    }
}
