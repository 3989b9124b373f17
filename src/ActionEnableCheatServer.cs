/*
 * Turns three quick taps on this element into a one-time spawn of serverPrefab and a level reload;
 * Update closes each burst once timeBetweenClicks passes without a tap.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ActionEnableCheatServer : MonoBehaviour, IPointerClickHandler {

	public GameObject serverPrefab;

	/// <summary>
	/// Static, so it survives the reload, and Start then removes the component.
	/// </summary>
	static bool activated = false;

	float clickTimeStamp;
	int clickCount;

	public float timeBetweenClicks = 0.3f;

	void Start() {
		if(activated) {
			Destroy(this);
			return;
		}
	}

	void Update() {

		if(activated)
			return;

		if (Time.realtimeSinceStartup - clickTimeStamp < timeBetweenClicks)
			return;

		if(clickCount == 3) {
			activated = true;
			Instantiate(serverPrefab);
			Transition.Reload();
		}

		clickCount = 0;
		clickTimeStamp = Time.realtimeSinceStartup;
	}

	void Click() {
		clickCount++;
		clickTimeStamp = Time.realtimeSinceStartup;
	}
	
	public void OnPointerClick(PointerEventData eventData) {
		Click();
	}
}
