/*
 * Turns and zooms this transform around center with two fingers: midpoint movement spins it like a
 * trackball, twisting rolls it and pinching changes distance.
 */
using UnityEngine;

namespace Mirotra {

public class Trackball : MonoBehaviour {

	public Transform center;

	Transform _transform;
	Vector3 _current;
	Vector3 _roll;
	Quaternion _rotation;

	[SerializeField] private Vector2 _distance;
	[SerializeField] private float _turnFactor = 1.0f;
	[SerializeField] private float _radius = 10.0f;

	/// <summary>
	/// _radius is a 0 to 1 blend between the two components of _distance, not a length.
	/// </summary>
	Vector3 position { get { return Vector3.back * Mathf.Lerp(_distance.x, _distance.y, _radius); } }

	void Start() {
		_transform = transform;
		_rotation = _transform.localRotation;
		_transform.position = _rotation * position + center.position;
	}

	void Update() {

		if (Input.touchCount == 2) {
			Touch first = Input.GetTouch(0);
			Touch second = Input.GetTouch(1);

			if (first.phase == TouchPhase.Moved || second.phase == TouchPhase.Moved) {

				Vector2 sample;

				sample = (first.position + second.position) * .5f;
				Vector2 last = sample - (first.deltaPosition + second.deltaPosition) * .5f;

				Vector3 axis;
				float angle;

				// The previous and current midpoints are lifted onto a unit sphere, and the
				// rotation between them, scaled by _turnFactor, is applied in local space.
				Quaternion.FromToRotation(Ellipsoid(last), Ellipsoid(sample)).ToAngleAxis(out angle, out axis);

				angle *= _turnFactor;
				_rotation = _rotation * Quaternion.AngleAxis(angle, axis);

				sample = first.position - second.position;
				last = sample + first.deltaPosition - second.deltaPosition;

				_rotation = _rotation * Roll(sample, last);

				// Separation change divided by screen width, so a change of half the width moves
				// _radius by 0.5.
				float Distance = Mathf.Clamp((sample.magnitude - last.magnitude) / Screen.width, -1.0f, 1.0f);
				_radius = Mathf.Clamp01(_radius + Distance);

				_transform.position = _rotation * position + center.position;
				_transform.LookAt(center, _rotation * Vector3.up);
			}
		}
	}
	
	Quaternion Roll(Vector3 start, Vector3 end) {
		Vector3 axis = Vector3.Cross(start.normalized, end.normalized);
		return Quaternion.AngleAxis(180.0f / Mathf.PI * Mathf.Asin(axis.magnitude), -axis);
	}

	Vector3 Ellipsoid(Vector2 point) {
		// x spans -1 to 1 across the width and y shares that scale; inside the unit circle z =
		// sqrt(1 - d), so the screen centre maps to (0, 0, 1), while outer points go onto the rim
		// with z = 0.
		float x = 2 * point.x / Screen.width - 1;
		float y = (2 * point.y - Screen.height) / Screen.width;
		float z = 0.0f;

		float d = x * x + y * y;

		if (d < 1) {
			z = Mathf.Sqrt(1 - d);
		} else {
			float d0 = Mathf.Sqrt(d);
			x /= d0;
			y /= d0;
		}

		return new Vector3(x, y, z);
	}
}

}
