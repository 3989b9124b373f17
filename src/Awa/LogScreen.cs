/*
 * Obsolete component holding a serialized screen title; enabling it does nothing.
 */
using UnityEngine;

namespace Awa {

	[System.Obsolete]
	public class LogScreen : MonoBehaviour {

		[SerializeField] string m_ScreenTitle;

		void OnEnable() {
		}
	}
}
