using UnityEngine;
using System.Collections.Generic;

public class ReleaseDebugUICtrl : MonoBehaviour
{
    // 当第一次发版时候从资料库加载，这时候是Develop模式，需要Debug下获取某些信息，此时禁止所有UI。
    // 真正发版时候是Release模式，不存在禁止UI。
    // isRelease = True : Release强制屏蔽		Release 下关闭，Debug下打开
    // isRelease = false: Release强制不屏蔽		Release 下打开，Debug下关闭
	public bool isReleaseHide = true;
	public List<Transform> UIList = new List<Transform>();
    void Start()
    {
		// Debug builds show the UI when isReleaseHide is true, and release builds do the opposite.
		// For example, true means shown in Debug and hidden in Release.
		bool needShow = Debug.isDebugBuild ? isReleaseHide : !isReleaseHide;
		for (int i=0; i<UIList.Count; ++i)
			{
				// This runs once in Start, so Transforms added to the list later are not affected.
				// A null entry throws.
				UIList[i].gameObject.SetActive(needShow);
			}

    }
    
}
