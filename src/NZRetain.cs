using UnityEngine;

/// <summary>
/// 
/// 만에 하나 를 대비한 방식. 기본적으로 Application 오브젝트에 NZRetain 컴포넌트 미리 넣어놓아야 함.
/// 아래 Awake를 실행하게 됨. retain을 방어적으로 넣어 놓은 것.
/// 
/// </summary>

namespace Valrinor.SDK {
    /// <summary>
    /// Keeps a single persistent object across scene loads.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class NZRetain : MonoBehaviour {
        void Awake() {
            DontDestroyOnLoad(gameObject);
            // When a later scene brings another copy, the newer one removes itself and the first
            // survives.
            if (FindObjectsOfType(this.GetType()).Length > 1) {
                Destroy(gameObject);
            }
        }
    }
}
