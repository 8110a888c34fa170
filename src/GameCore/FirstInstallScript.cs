/*
 * On its first frame, deletes the downloaded assetbundles when the writable-path version is older
 * than the app version. It then records the versions and an open count of 1 in version.json and
 * moves to the loading state. sAppVersion and sWritablePathVersion must be set before Start runs.
 */
using System.IO;
using Common;
using UnityEngine;

namespace GameCore
{
    /// <summary>
    /// 首次安装（或 app 更新）：清掉旧的下载资源，记录版本，然后进入 loading。
    /// </summary>
    public class FirstInstallScript : MonoBehaviour
    {
        public static int sAppVersion;
        public static int sWritablePathVersion;

        void Start()
        {
            // For example, app version 5 with writable version 3 removes the folder, while equal
            // versions keep it.
            if (sWritablePathVersion < sAppVersion && Directory.Exists(GamePath.WritableAssetBundlePath))
            {
                Directory.Delete(GamePath.WritableAssetBundlePath, true);
            }

            AppDataModel.SetVersionJsonByKey("resourceVersion", sAppVersion);
            AppDataModel.SetVersionJsonByKey("UnityEngine.version", AppDataModel.AppConfig_GetInt("UnityEngine.version"));
            AppDataModel.SetOpenAppCount(1);

            ApplicationStateController.ChangeState(ApplicationStateController.eApplicationState.eLoading);
            // Removes only this component; #Application stays, holding the loading script added
            // just above.
            Destroy(this);
        }
    }
}
