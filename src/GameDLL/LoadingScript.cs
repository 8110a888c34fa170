/*
 * A component that holds references to loading-screen text and a progress slider; Start only
 * writes a log line, so nothing here updates those fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameDLL
{
    /// <summary>
    /// 更新完成后接管的 loading 脚本，界面由 UpdateScriptUtils.BindUILoading 绑定。
    /// </summary>
    public class LoadingScript : MonoBehaviour
    {
        public Text m_LoadingText;
        public Slider m_LoadingProgress;
        public Text m_ProgressValueText;

        void Start()
        {
            Debug.Log("LoadingScript enabled");
        }
    }
}
