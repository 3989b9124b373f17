/*
 * Orbits this transform around an anchor: pointer movement turns yaw and pitch, and the scroll
 * wheel or a pinch moves m_Value, which picks a distance between m_MinDistance and m_MaxDistance.
 * Position and orientation are rewritten only on frames where something changed.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Mirotra {

public class Trackorbit : SimpleBehaviour {
	
	[SerializeField] Transform m_Space;
	[SerializeField] Vector3 m_Anchor;

	[Header("Targeting"), SerializeField] Shell.BoolReference m_Turn = new Shell.BoolReference(true);
	[SerializeField] float m_MinAngle = -89.9f;
	[SerializeField] float m_MaxAngle = 89.9f;

	[Header("Distance"), SerializeField, Range(0, 1)] private float m_Value = 1;
	[SerializeField] private float m_MinDistance = 5;
	[SerializeField] private float m_MaxDistance = 10;
	
	[Header("Properties"), SerializeField] Shell.FloatReference m_TurnSensitivity = new Shell.FloatReference(1);
	[SerializeField, FormerlySerializedAs("m_ZoomSensitivity")] private float m_MouseZoomSensitivity = 1;
	[SerializeField] private float m_PinchZoomSensitivity = 1;
		
	/// <summary>
	/// Mirrors the pitch so it can be watched in the inspector.
	/// </summary>
	[Header("Limits"), NotEditable, SerializeField] private float m_Angle;

	bool focused;

	[NotEditable, SerializeField] Vector2 mouse;

	float x;
	float y;

	public Vector3 TargetPosition { get { return m_Space ? m_Space.TransformPoint(m_Anchor) : m_Anchor; } }

	void Start() {

		Vector3 angles = transform.eulerAngles;

		x = angles.y;
		y = angles.x;
		m_Angle = y;

		focused = true;
		mouse = Input.mousePosition;
	}

	static readonly Touch EmptyTouch = new Touch();

	void Update() {

		// True whenever a mouse or any touch exists.
		bool hasPointer = (Input.mousePresent || Input.touchCount > 0);
		Vector2 mousePosition = Input.mousePosition;

		// Input is ignored while the application is unfocused, but mouse is still stored each
		// frame so the next delta starts from the current position.
		if (hasPointer && focused) {

			int touches = Input.touchCount;
			// A second touch or the held right mouse button allows turning even with m_Turn off.
			bool multiTouch = touches >= 2 || (Input.mousePresent && Input.GetMouseButton(1));

			// Scrolling up lowers m_Value and moves closer: with distances 5 to 10, m_Value 1 and
			// a scroll of 0.5 it becomes 0.5, a distance of 7.5.
			bool dirty = Assigns.Struct(ref m_Value, Mathf.Clamp01(m_Value - (Input.mouseScrollDelta.y * m_MouseZoomSensitivity)));

			bool touching = !(touches == 0);
			Vector2 delta = Vector2.zero;

			if (touching) {
				Touch first = touching ? Input.GetTouch(0) : EmptyTouch;
				delta = first.deltaPosition;

				if (touches >= 2) {

					Touch second = Input.GetTouch(1);

					// With two touches the turn follows their average movement.
					delta = (delta + second.deltaPosition) * .5f;

					Vector2 a = first.position - first.deltaPosition;
					Vector2 b = second.position - second.deltaPosition;

					float ma = (a - b).magnitude;
					float mb = (first.position - second.position).magnitude;

					// ma is the previous finger separation and mb the current one, so spreading
					// the fingers lowers m_Value and zooms in.
					dirty |= Assigns.Struct(ref m_Value, Mathf.Clamp01(m_Value + (ma - mb) * m_PinchZoomSensitivity));
				}
			}

			if (m_Turn || multiTouch) {
				// Touch deltas come first; without touches, turning follows mouse movement since
				// last frame, whether or not a button is held.
				Vector2 sample = touching ? delta : mousePosition - mouse;
				float factor = m_TurnSensitivity.Value;
				
				dirty |= Assigns.Struct(ref x, x + sample.x * factor);
				dirty |= Assigns.Struct(ref y, Mathf.Clamp(y - sample.y * factor, m_MinAngle, m_MaxAngle));

				m_Angle = y;
			}

			if (dirty) {
				Quaternion angles = Quaternion.Euler(y, x, 0);
				Vector3 back = angles * Vector3.back;
				Vector3 target = TargetPosition;

				transform.localPosition = back * Mathf.Lerp(m_MinDistance, m_MaxDistance, m_Value) + target;
				transform.LookAt(target, Vector3.up);
			}
		}

		mouse = mousePosition;
	}

	void OnValidate() {
		m_MinAngle = Mathf.Clamp(m_MinAngle, -89.9f, 89.9f);
		m_MaxAngle = Mathf.Clamp(m_MaxAngle, -89.9f, 89.9f);
		m_MinAngle = Mathf.Min(m_MinAngle, m_MaxAngle);
		m_MaxAngle = Mathf.Max(m_MinAngle, m_MaxAngle);
	}

	void OnApplicationFocus(bool focus) {
		focused = focus;
		mouse = Input.mousePosition;
	}
}

}
