/*
 * On each enable, waits one frame, moves the transform to a random local position, then restores
 * the original, so its position is unchanged afterwards.
 */
using System.Collections;
using UnityEngine;

namespace Fixes {
    	public class FixForTheBugWithMeshCollidersThatDoesNotExistsSoItDoesNotNeedAFix : MonoBehaviour {
		void OnEnable() {
			StartCoroutine(WiggleTransform());
		}

		IEnumerator WiggleTransform() {
			yield return null;
			Vector3 position = transform.localPosition;
			// The integer overload of Random.Range excludes its maximum, so each axis lands in
			// -100..99.
			transform.localPosition = new Vector3(Random.Range(-100, 100), Random.Range(-100, 100), Random.Range(-100, 100));
			transform.localPosition = position;
		}
	}
}
