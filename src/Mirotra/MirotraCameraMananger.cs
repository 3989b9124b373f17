/*
 * Drives the game camera between an orbital view and a close-up of a tapped tile, and plays shake
 * and game-over animations. Each frame Update reads mouse or touch input: short taps become
 * raycasts that focus or unfocus tiles, and drags become yaw and pitch that RotateCamera applies
 * to the orbital virtual camera. Focus alternates between two virtual cameras by swapping their
 * priorities. GameEvents registered in OnEnable trigger unfocus, game over and shake, and the over
 * flag blocks input during the game-over animation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Shell;
using Cinemachine;

namespace Mirotra {
	
	/// <summary>
	/// Control inputs and state of camera game objects.
	/// </summary>
	[RequireComponent(typeof(Camera), typeof(PhysicsRaycaster))]
	public class MirotraCameraMananger : StateMachineBehaviour<MirotraCameraStates> {

		[Header("Input"), SerializeField] FloatReference m_DragThreshold = new FloatReference(10.0f);
		[SerializeField] float m_ColliderDistance = 100.0f;
		[SerializeField] SingleUnityLayer m_ColliderLayer = new SingleUnityLayer(0);

		[Header("Orbital"), SerializeField] BoolReference m_EnableOrbital = new BoolReference(true);
		[SerializeField] FloatReference m_TurnSensitivity = new FloatReference(1.0f);
		[SerializeField] float m_MinAngle = -89.9f;
		[SerializeField] float m_MaxAngle = 89.9f;

		[SerializeField] CinemachineVirtualCamera m_Orbital;
		[SerializeField] Transform m_Target;
		[SerializeField] Vector3 m_Anchor;
		/// <summary>
		/// Orbit yaw (x) and pitch (y) in degrees, read from the orbital camera in Start and
		/// changed by drags, Angle and the game-over animation.
		/// </summary>
		[SerializeField, NotEditable] float x;
		[SerializeField, NotEditable] float y;
		[SerializeField] float m_OrbitalDistance = 7.0f;

		[SerializeField] FloatReference m_TileDistance = new FloatReference(2.5f);

		[Header("Focus")]

		[SerializeField] CinemachineVirtualCamera m_Ping;
		[SerializeField] CinemachineVirtualCamera m_Pong;

		[SerializeField] GameEvent[] m_UnfocusEvents;

		[Header("Gameover")]

		[SerializeField] GameEvent m_GameoverEvent;
		[SerializeField] GoEaseType m_BackoffEase = GoEaseType.CubicOut;
		[SerializeField] FloatReference m_BackoffDistance = new FloatReference(0.2f);
		[SerializeField] FloatReference m_BackoffDuration = new FloatReference(1.5f);

		[Header("Shake"), SerializeField] FloatReference m_ShakeDuration = new FloatReference(0.2f);
		[SerializeField] GameEvent m_ShakeEvent;
		[SerializeField] NoiseSettings m_ShakeProfile;
		
		Vector2 mouse;
		bool focused;

		Vector2 defaultAngle;

		Shape shape;
		bool draged;
		Vector2 start;

		Tile tile;

		BoxCollider box;
		Vector2Int screenSize = new Vector2Int(-1, -1);

		CinemachineVirtualCamera shaking;
		/// <summary>
		/// True while the game-over animation runs; UpdateInput returns false for that whole time.
		/// </summary>
		bool over;

		float defaultShadowDistance;

		[Header("Other")]

		public UnityEngine.Events.UnityEvent OnTileFocused;
		public UnityEngine.Events.UnityEvent OnTileUnfocused;

		/// <summary>
		/// Pitch is clamped to the limits, so assigning (30, 120) with default limits stores y =
		/// 89.9.
		/// </summary>
		public Vector2 Angle {
			get { return new Vector2(x, y); }
			set {
				bool dirty = false;

				dirty |= Assigns.Struct(ref x, value.x);
				dirty |= Assigns.Struct(ref y, Mathf.Clamp(value.y, m_MinAngle, m_MaxAngle));

				if (dirty) RotateCamera();
			}
		}

		public Vector3 TargetPosition { get { return m_Target ? m_Target.TransformPoint(m_Anchor) : m_Anchor; } }

		void OnEnable() {

			// Blockers
			over = false;
			draged = false;

			focused = true;
			mouse = Input.mousePosition;

			foreach(GameEvent ev in m_UnfocusEvents) ev.RegisterListener(Unfocus);

			m_GameoverEvent.RegisterListener(Gameover);
			if (m_ShakeEvent) m_ShakeEvent.RegisterListener(Shake);

			// Saved because Update overwrites the shadow distance every frame; OnDisable puts it
			// back.
			defaultShadowDistance = QualitySettings.shadowDistance;
		}

		void OnDisable() {
			foreach(GameEvent ev in m_UnfocusEvents) ev.UnregisterListener(Unfocus);

			m_GameoverEvent.UnregisterListener(Gameover);
			if (m_ShakeEvent) m_ShakeEvent.UnregisterListener(Shake);

			if (shaking) {
				StopShake(shaking);
				shaking = null;
			}

			QualitySettings.shadowDistance = defaultShadowDistance;
		}

		// Use this for initialization
		void Start() {

			Input.simulateMouseWithTouches = false;
			Input.multiTouchEnabled = false;
			shape = Object.FindObjectOfType<Shape>();

			StartCoroutine(LateStart());

			Vector3 euler = m_Orbital.transform.eulerAngles;

			x = euler.y;
			y = euler.x;

			defaultAngle = new Vector2(x, y);

			RotateCamera();
		}

		System.Collections.IEnumerator LateStart() {
			yield return null;
			shape.Interactive = false;
		}

		// Update is called once per frame
		void Update() {

			Vector2 delta;
			bool haveInput = UpdateInput(out delta);
			UpdateCameras(haveInput, delta);

			float distance = (transform.position - (m_Target ? m_Target.position : Vector3.zero)).magnitude;
			// Shadows end just short of the target: at 7 units from the target this sets 6.5.
			QualitySettings.shadowDistance = distance - 0.5f;
		}

		static readonly Touch EmptyTouch = new Touch();

		bool UpdateInput(out Vector2 delta) {
						
			bool finished = false;
			bool inTouch = false;

			Vector2 end = Vector2.zero;
			delta = Vector2.zero;

			if (Input.mousePresent) {
				end = Input.mousePosition;
				delta = end - mouse;
				inTouch = Input.GetMouseButton(0);

				mouse = end;

				if (Input.GetMouseButtonDown(0)) {
					inTouch = true;
					start = end;
				} else if (Input.GetMouseButtonUp(0)) {
					finished = true;
				}
			}

			// Touch data, read after the mouse, overrides position and delta when both exist;
			// start is recorded on press so release can measure total movement.
			if (Input.touchCount > 0) {
				inTouch = true;
				Touch first = Input.GetTouch(0);

				end = first.position;
				delta = first.deltaPosition;

				if (first.phase == TouchPhase.Began) {
					start = end;
				} else if (first.phase == TouchPhase.Ended || first.phase == TouchPhase.Canceled) {
					finished = true;
				}
			}
			
			// During the game-over animation taps are ignored and no drag is reported.
			if (over) return false;

			if (finished && State != MirotraCameraStates.Over) {

				float distance = (start - end).magnitude;

				// A release within m_DragThreshold pixels of its press is a tap: a TilePlace
				// holding a tile gets focus, a Shape or empty space unfocuses, and any other hit
				// leaves focus unchanged.
				if (distance < m_DragThreshold) {

					bool unfocus = false;
					Ray ray = camera.ScreenPointToRay(end);
					RaycastHit hit;

					if (Physics.Raycast(ray, out hit)) {

						TilePlace place = hit.collider.GetComponent<TilePlace>();
						if (!place) place = hit.collider.GetComponentInParent<TilePlace>();

						if (place && place.Tile) Focus(place);
						else if (hit.collider.GetComponent<Shape>() || hit.collider.GetComponentInParent<Shape>()) unfocus = true;

					} else unfocus = true;

					// Unfocus applies only while focused, so empty taps in orbital view do
					// nothing.
					if (unfocus && State == MirotraCameraStates.Focused) Unfocus();
				}
			}

			return inTouch;
		}

		void UpdateCameras(bool haveInput, Vector2 delta) {
			if (!m_EnableOrbital) return;

			if (State == MirotraCameraStates.Focused) return;
			if (!haveInput) return;

			if (!focused) return;

			bool dirty = false;
			float factor = m_TurnSensitivity.Value;

			// Horizontal drag adds to yaw and vertical drag subtracts from pitch: a 10-pixel drag
			// right at sensitivity 1 adds 10 degrees.
			dirty |= Assigns.Struct(ref x, x + delta.x * factor);
			dirty |= Assigns.Struct(ref y, Mathf.Clamp(y -  delta.y * factor, m_MinAngle, m_MaxAngle));

			if (dirty) RotateCamera();
		}

		void RotateCamera() {
			
			// Places the camera m_OrbitalDistance behind the target along the rotated back axis:
			// with zero angles, distance 7 and target at the origin it sits at (0, 0, -7) looking
			// along +z.
			Quaternion angles = Quaternion.Euler(y, x, 0);
			Vector3 back = angles * Vector3.back;
			Vector3 target = TargetPosition;

			Transform transform = m_Orbital.transform;

			transform.localPosition = back * m_OrbitalDistance + target;
			transform.LookAt(target, Vector3.up);
		}

		void OnValidate() {
			// Keeps both limits within ±89.9 degrees, then makes sure min does not exceed max.
			m_MinAngle = Mathf.Clamp(m_MinAngle, -89.9f, 89.9f);
			m_MaxAngle = Mathf.Clamp(m_MaxAngle, -89.9f, 89.9f);
			m_MinAngle = Mathf.Min(m_MinAngle, m_MaxAngle);
			m_MaxAngle = Mathf.Max(m_MinAngle, m_MaxAngle);
		}

		void OnApplicationFocus(bool focus) {
			focused = focus;
			mouse = Input.mousePosition;
		}

		protected override void OnStateChanged(MirotraCameraStates current, MirotraCameraStates next) {

		}

		public void Focus(TilePlace place) {

			if (!place) return;
			if (tile == place.Tile) return;

			OnTileFocused.Invoke();
			if (tile) tile.Interactive = false;

			tile = place.Tile;
			if (tile) tile.Interactive = true;

			// The lower-priority camera is the idle one; swapping priorities makes it live, so
			// with Ping 10 and Pong 11, Ping moves to the tile and ends at 11 while Pong drops to
			// 10.
			CinemachineVirtualCamera active = m_Ping.m_Priority > m_Pong.m_Priority ? m_Pong : m_Ping;
			int tmp = m_Ping.m_Priority;
			m_Ping.m_Priority = m_Pong.m_Priority;
			m_Pong.m_Priority = tmp;

			// The close-up sits m_TileDistance along the place's local z axis, looking back at it.
			Vector3 position = place.transform.TransformPoint(new Vector3(0, 0, m_TileDistance));

			active.transform.position = position;
			active.LookAt = place.transform;

			active.gameObject.SetActive(true);

			State = MirotraCameraStates.Focused;
		}

		public void Unfocus() {

			OnTileUnfocused.Invoke();

			if (tile) tile.Interactive = false;
			tile = null;

			m_Ping.gameObject.SetActive(false);
			m_Pong.gameObject.SetActive(false);

			State = MirotraCameraStates.Orbital;
		}

		public void UpdateBoxCollider() {
			Camera camera = this.camera;

			if (!box) {
				GameObject go = new GameObject("Input Block");
				go.transform.SetParentAndReset(camera.transform);
				box = go.AddComponent<BoxCollider>();
			}

			// View height at distance d is 2·d·tan(fov/2): a 60 degree field of view at 100 gives
			// about 115.5, and width scales by aspect.
			float height = 2 * m_ColliderDistance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
			float width = height * camera.aspect;
			float depth = .1f;

			// Offset by half the depth so the box's front face lies exactly at m_ColliderDistance.
			box.center = new Vector3(0, 0, m_ColliderDistance + depth * .5f);
			box.size = new Vector3(width, height, depth);

			box.gameObject.layer = m_ColliderLayer.LayerIndex;
		}

		public void DestroyBoxCollider() {
			if (!box) return;
			Destroy(box.gameObject);
			box = null;
		}


		#region Events
		public void OnPointerDown(PointerEventData eventData) {
		}

		public void OnDrag(PointerEventData eventData) {
		}

		public void OnPointerClick(PointerEventData eventData) {
		}
		#endregion

		#region Shake

		void Shake() {

			CinemachineVirtualCamera camera;
			if (State == MirotraCameraStates.Focused) {
				// While focused, the higher-priority camera is the one Focus placed last, so the
				// visible close-up shakes.
				camera = m_Pong.m_Priority > m_Ping.m_Priority ? m_Pong : m_Ping;
			} else camera = m_Orbital;

			StartCoroutine(Shake_Function(camera));
		}

		System.Collections.IEnumerator Shake_Function(CinemachineVirtualCamera camera) {
			// Only one shake runs at a time; a shake event during another is dropped.
			if (shaking) yield break;
			shaking = camera;

			CinemachineBasicMultiChannelPerlin noise = camera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>()
				?? camera.AddCinemachineComponent<CinemachineBasicMultiChannelPerlin>();

			noise.m_NoiseProfile = m_ShakeProfile;

			float time = m_ShakeDuration.Value;
			float lapsed = Time.deltaTime;
			do {
				// Amplitude eases from 1 to 0 over the duration; the do-while runs at least one
				// frame even for a zero duration.
				noise.m_AmplitudeGain = GoEaseCubic.EaseOut(lapsed, 1, -1, time);
				yield return null;
				lapsed += Time.deltaTime;
			}
			while (lapsed < time);

			noise.m_AmplitudeGain = 0;
			StopShake(camera);

			shaking = null;
		}

		void StopShake(CinemachineVirtualCamera camera) {
			CinemachineBasicMultiChannelPerlin noise = camera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
			noise.m_NoiseProfile = null;
		}
		#endregion

		#region Gameover
		void Gameover() {
			StartCoroutine(GameoverCameraAnimation_Function());
		}

		/// <summary>
		/// Maps an angle into (-180, 180]: 370 gives 10, 270 gives -90 and -190 gives 170.
		/// </summary>
		float Wrap(float angle) {
			float n = angle / 360.0f;
			float wrapped = angle - ((int)n * 360.0f);
			if (wrapped < 0) wrapped += 360.0f;
			if (wrapped > 180) wrapped -= 360.0f;
			return wrapped;
		}

		System.Collections.IEnumerator GameoverCameraAnimation_Function() {

			if (State == MirotraCameraStates.Over) yield break;

			Unfocus();
			State = MirotraCameraStates.Over;

			over = true;
			float time = 0;

			// norm runs from 0 toward 1 along the chosen ease, moving the camera m_BackoffDistance
			// farther out and turning it back to the starting angle.
			System.Func<float, float, float, float, float> ease = GoTweenUtils.easeFunctionForType(m_BackoffEase);
			float lenght = m_BackoffDistance;
			float duration = m_BackoffDuration;

			float distance = m_OrbitalDistance;

			float fromX = Wrap(x);
			float fromY = Wrap(y);

			do {
				time += Time.deltaTime;

				float norm = ease(time, 0, 1.0f, duration);
				m_OrbitalDistance = norm * lenght + distance;

				// Wrapping the difference makes yaw take the short way: from 350 back to a start
				// of 10 it turns +20, not -340.
				x = norm * Wrap(defaultAngle.x - fromX) + fromX;
				y = norm * (defaultAngle.y - fromY) + fromY;

				RotateCamera();

				// The break comes after a step past the duration is applied, so the final pose is
				// drawn before input is released.
				if (time > duration)
					break;

				yield return null;
			} while (true);

			over = false;
		}
		#endregion
	}

}
