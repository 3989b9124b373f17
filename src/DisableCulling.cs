/*
 * Turns off occlusion culling once at Start on the assigned camera or Camera.main, and does
 * nothing when neither exists.
 */
using UnityEngine;

/// <summary>
/// Disables occlusion culling on the camera.
/// </summary>
public class DisableCulling : MonoBehaviour
{
    [SerializeField] private Camera _camera;

    [SerializeField] private bool _useMainCamera;

    void Start()
    {
        if (_useMainCamera || !_camera)
        {
            _camera = Camera.main;
        }

        if (!_camera)
        {
            return;
        }

        _camera.useOcclusionCulling = false;
    }
}
