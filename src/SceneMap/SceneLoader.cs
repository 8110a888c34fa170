/*
 * Loads a scene after its asset bundle in a coroutine, counting loads in flight so that IsLoading
 * stays true while any of them overlap.
 */
using System.Collections;
using AssetBundleBuilder;
using AStarPathFinder;
using UnityCommon;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SceneMap
{
    /// <summary>
    /// 场景加载：先加载场景的 assetbundle，再加载场景。
    /// </summary>
    public class SceneLoader : SharedSingletonBehaviour<SceneLoader>
    {
        int m_Loading;

        public bool IsLoading
        {
            get { return m_Loading > 0; }
        }

        public void LoadScene(string assetBundleName, string sceneName, bool active, LoadSceneMode mode, string extra)
        {
            m_Loading++;
            StartCoroutine(DoLoadScene(assetBundleName, sceneName, active, mode));
        }

        /// <summary>
        /// The bundle callback is ignored, so the scene load is attempted even if the bundle
        /// failed. The finally block lowers the counter when the coroutine ends, including when a
        /// step throws. When active is set, the scene becomes the active one and its name is given
        /// to GridMap.
        /// </summary>
        IEnumerator DoLoadScene(string assetBundleName, string sceneName, bool active, LoadSceneMode mode)
        {
            try
            {
                yield return AssetBundleCacheManager.LoadAssetBundleAsync(assetBundleName, ab => { });
                yield return SceneManager.LoadSceneAsync(sceneName, mode);
                if (active)
                {
                    SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
                    GridMap.Instance.CurrentScene = sceneName;
                }
            }
            finally
            {
                m_Loading--;
            }
        }

        public void UnLoadScene(string sceneName)
        {
            SceneManager.UnloadSceneAsync(sceneName);
        }
    }
}
