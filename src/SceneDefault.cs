/*
 * Holds scene layer indices and a touch mask as static fields. Each field starts from a default
 * number. Initialize replaces the named layers with the indices Unity reports for those layer
 * names, then rebuilds TOUCHMASK from the touch-ground, nav and actor layers. Initialize has to
 * run before these fields are read if the project's layer setup differs from the defaults.
 */
using UnityEngine;

public static class SceneDefault
{
    public const int LAYER_DEFAULT = 0;
      public static void Initialize()
    {
        LAYER_TOUCH_GROUND = LayerMask.NameToLayer("TouchGroundLayer");
        LAYER_NAV = LayerMask.NameToLayer("NavMeshLayer");
        LAYER_ACTOR = LayerMask.NameToLayer("ActorLayer");
        LAYER_PLAYER = LayerMask.NameToLayer("PlayerLayer");
        LAYER_SHADOWCAST = LayerMask.NameToLayer("ShadowCaster");
        LAYER_SHADOWRECEIVE = LayerMask.NameToLayer("ShadowReceiver");
        LAYER_3DGUI = LayerMask.NameToLayer("3DGUI");
        LAYER_OUTUI = LayerMask.NameToLayer("OutUI");
        LAYER_WALL = LayerMask.NameToLayer("WALL");
        LAYER_SCENE_VISIBLE = LayerMask.NameToLayer("SCENE_VISIBLE");
        LAYER_SCENE_INVISIBLE = LayerMask.NameToLayer("SCENE_INVISIBLE");
        // With the defaults 8, 9 and 10, this gives 256 | 512 | 1024 = 1792. A layer name that is
        // not defined makes NameToLayer return -1. A C# int shift by -1 uses a count of 31, so bit
        // 31 is set.
        TOUCHMASK = ((1 << LAYER_TOUCH_GROUND) | (1 << LAYER_NAV)) | (1 << LAYER_ACTOR);
    }
    public static int LAYER_TOUCH_GROUND = 8;
    public static int LAYER_NAV = 9;
    public static int LAYER_ACTOR = 10;
    public static int LAYER_PLAYER = 11;
    public static int LAYER_SHADOWCAST = 14;
    public static int LAYER_SHADOWRECEIVE = 15;
    public static int LAYER_3DGUI = 20;
    public static int LAYER_OUTUI = 21;
    public static int LAYER_WALL = 23;
    public static int LAYER_SCENE_VISIBLE = 24;
    public static int LAYER_SCENE_INVISIBLE = 25;
    /// <summary>
    /// Initialize does not refresh the showcase layers, so they keep these numbers. 0x10, 0x12 and
    /// 0x13 are 16, 18 and 19.
    /// </summary>
    public static int LAYER_UI3D_SHOWCASE0 = 13;
    public static int LAYER_UI3D_SHOWCASE1 = 0x10;
    public static int LAYER_UI3D_SHOWCASE2 = 0x12;
    public static int LAYER_UI3D_SHOWCASE3 = 0x13;
    public static int TOUCHMASK = ((1 << LAYER_TOUCH_GROUND) | (1 << LAYER_NAV)) | (1 << LAYER_ACTOR);
    public static byte EFFECT_MAX_LOD = 100;
}
