/*
 * Holds the player avatar in a static property; HasPlayer stays false until something assigns it.
 */
using GameLogic;

namespace GameState
{
    public static class PlayerAvatarControl
    {
        // 玩家角色，由生成它的地方设置
        public static Creature PlayerAvatar { get; set; }

        public static bool HasPlayer
        {
            get { return PlayerAvatar != null; }
        }
    }
}
