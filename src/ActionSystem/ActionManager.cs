using UnityEngine;

namespace ActionSystem
{
    /// <summary>
    /// 行为：配置好 ActionId 后由 EnableAction 启动。
    /// </summary>
    public class ActionManager : MonoBehaviour
    {
        public int ActionId;

        void Awake()
        {
            enabled = false;
        }

        public void EnableAction()
        {
            enabled = true;
        }
    }
}
