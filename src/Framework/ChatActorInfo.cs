/*
 * Plain data describing the sender of a chat message, with no behaviour; vipinfo starts as an
 * empty list.
 */
using System.Collections.Generic;

namespace Framework
{
    public class ChatActorInfo
    {
        public long actorID;
        public string actorName;
        public int Job;
        public int actorlevel;
        public int serverID;
        public bool IsGuangBo;
        public List<byte> vipinfo = new List<byte>();
    }
}
