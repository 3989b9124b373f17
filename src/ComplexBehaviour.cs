/*
 * Base for components that route each Unity lifecycle message through a virtual Runtime hook, so
 * subclasses override AwakeRuntime, UpdateRuntime and the like instead of the message itself. The
 * Editor hooks carry Conditional("UNITY_EDITOR"), so calls to them are removed from builds where
 * that symbol is undefined. ExecuteInEditMode makes these messages fire in the editor as well.
 */
using UnityEngine;
using System.Diagnostics;

[ExecuteInEditMode]
public abstract class ComplexBehaviour : SimpleBehaviour {

    /// <summary>
    /// An override that does not call base.Awake() also skips AwakeRuntime.
    /// </summary>
    protected virtual void Awake() {
        AwakeRuntime();
    }

    protected virtual void AwakeRuntime() {
    }

    [Conditional("UNITY_EDITOR")]
    protected virtual void AwakeEditor() {
    }

    protected virtual void Start() {
        StartRuntime();
    }

    protected virtual void StartRuntime() {
    }

    [Conditional("UNITY_EDITOR")]
    protected virtual void StartEditor() {
    }

    protected virtual void OnEnable() {
        OnEnableRuntime();
    }

    protected virtual void OnEnableRuntime() {
    }

    [Conditional("UNITY_EDITOR")]
    protected virtual void OnEnableEditor() {
    }

    protected virtual void OnDisable() {
        OnDisableRuntime();
    }

    protected virtual void OnDisableRuntime() {
    }

    [Conditional("UNITY_EDITOR")]
    protected virtual void OnDisableEditor() {
    }

    protected virtual void Update() {
        UpdateRuntime();
    }

    protected virtual void UpdateRuntime() {
    }

    [Conditional("UNITY_EDITOR")]
    protected virtual void UpdateEditor() {
    }

    protected virtual void LateUpdate() {
        LateUpdateRuntime();
    }

    protected virtual void LateUpdateRuntime() {
    }

    [Conditional("UNITY_EDITOR")]
    protected virtual void LateUpdateEditor() {
    }
}
