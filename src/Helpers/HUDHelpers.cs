/*
 * Spawns floating sprite text through the shared HUD text canvas, either above a creature or at a
 * given position.
 */
using UnityEngine;
using CSGUI;

namespace Helpers
{
    public static class HUDHelpers
    {
        public const int eAttr = 20;

        /// <summary>
        /// Raises the creature's text anchor by the configured offset, and does nothing when no
        /// canvas instance exists.
        /// </summary>
        public static void SimpleFloatTextEntity(int which, GameLogic.Creature ent, string text, Vector3 direction, int parentIndex = 0)
        {
            Vector3 pos = ent.FloatingTextPosition;
            pos.y += Framework.OptionInterface.FloatTextYOffset;
            if (CSGUIHUDTextCanvas.Instance != null)
            {
                CSGUIHUDTextCanvas.Instance.SpawnSpriteText(which, pos, text, direction, parentIndex);
            }
        }

        /// <summary>
        /// Unlike the entity version, this calls the canvas without first checking that an instance
        /// exists.
        /// </summary>
        public static void SimpleFloatTextGridUint(int which, Vector3 pos, string text, Vector3 direction, int parentIndex = 0)
        {
            CSGUIHUDTextCanvas.Instance.SpawnSpriteText(which, pos, text, direction, parentIndex);
        }
    }
}
