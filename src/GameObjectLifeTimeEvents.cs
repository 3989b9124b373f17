/*
 * Exposes Awake, OnEnable and OnDisable as UnityEvents wired in the inspector, and raises each one
 * from the matching Unity callback.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameObjectLifeTimeEvents : MonoBehaviour 
{
    public UnityEvent awake = new UnityEvent();
    public UnityEvent onEnable = new UnityEvent();
    public UnityEvent onDisable = new UnityEvent();

    private void Awake()
    {
        awake.Invoke();
    }

    private void OnEnable()
    {
        onEnable.Invoke();
    }

    private void OnDisable()
    {
        onDisable.Invoke();
    }
}
