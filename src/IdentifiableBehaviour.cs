/*
 * Holds two base components: one gives each instance a persistent string id, the other caches
 * common component lookups and offers edit-mode-aware helpers. The id is created on Awake in play
 * mode when missing, can be replaced on demand, and is cleared before serialization when isPrefab
 * reports true. The cached getters fetch again whenever the stored reference is null or destroyed,
 * because Unity's bool conversion treats destroyed objects as false.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public abstract class IdentifiableBehaviour : SimpleBehaviour, ISerializationCallbackReceiver {

    [Header("IDs")]
    [SerializeField]
    private string m_Guid;

    public string Guid {
        get { return m_Guid; }
        protected set { m_Guid = value; }
    }

    /// <summary>
    /// ExecuteInEditMode also runs Awake in the editor; the isPlaying check stops ids being created
    /// there, and an id already serialized is kept.
    /// </summary>
    protected virtual void Awake() {
        if (Application.isPlaying && string.IsNullOrEmpty(Guid)) {
            Guid = CreateGuid();
        }
    }

    public virtual void OnAfterDeserialize() {
    }

    public virtual void OnBeforeSerialize() {
        if (isPrefab) {
            m_Guid = string.Empty;
        }
    }

    public void AssingNewGuid() {
        Guid = CreateGuid();
    }

    public static string CreateGuid() {
        // Dashes are stripped, so a 36-character GUID string becomes 32 hex characters.
        return System.Guid.NewGuid().ToString().Replace("-", string.Empty);
    }
}

public abstract class SimpleBehaviour : MonoBehaviour {

    protected bool isPrefab {
        get {
            return false;
        }
    }

    private Transform _transform;
    public new Transform transform {
        get {
            if (!_transform) {
                _transform = GetComponent<Transform>();
            }
            return _transform;
        }
    }

    private Camera _camera;
    public new Camera camera {
        get {
            // Fallback order: drop a cached camera that is inactive or disabled, then try this
            // object's Camera, Camera.main, Camera.current, and finally any loaded Camera.
            if (_camera && !_camera.isActiveAndEnabled) {
                _camera = null;
            }
            if (!_camera) {
                _camera = GetComponent<Camera>();
            }
            if (!_camera) {
                _camera = Camera.main;
            }
            if (!_camera) {
                _camera = Camera.current;
            }
            if (!_camera) {
                _camera = FindObjectOfType<Camera>();
            }
            return _camera;
        }
    }

    private Rigidbody2D _rigidbody2D;
    public new Rigidbody2D rigidbody2D {
        get {
            if (!_rigidbody2D) {
                _rigidbody2D = GetComponent<Rigidbody2D>();
            }
            return _rigidbody2D;
        }
    }

    private Rigidbody _rigidbody;
    public new Rigidbody rigidbody {
        get {
            if (!_rigidbody) {
                _rigidbody = GetComponent<Rigidbody>();
            }
            return _rigidbody;
        }
    }

    private Animator _animator;
    public new Animator animator {
        get {
            if (!_animator) {
                _animator = GetComponent<Animator>();
            }
            return _animator;
        }
    }

    private Collider _collider;
    public new Collider collider {
        get {
            if (!_collider) {
                _collider = GetComponent<Collider>();
            }
            return _collider;
        }
    }

    public void Destroy(UnityEngine.Object target) {
        // Destroy defers removal to the end of the frame and cannot be used in edit mode, so
        // DestroyImmediate is used there.
        if (Application.isPlaying) {
            UnityEngine.Object.Destroy(target);
        } else {
            DestroyImmediate(target);
        }
    }

    protected T GetOrAddComponent<T>(GameObject gameObject) where T : Component {
        // Looks on the passed gameObject and adds there when it has none.
        T result = gameObject.GetComponent<T>();
        if (!result) {
            result = gameObject.AddComponent<T>();
        }

        return result;
    }
}
