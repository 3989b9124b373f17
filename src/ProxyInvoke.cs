/*
 * Raises the serialized events list whenever Inoke is called.
 */
using UnityEngine;
using UnityEngine.Events;

public class ProxyInvoke : MonoBehaviour {
    public UnityEvent events = new UnityEvent ();

    public void Inoke ()
    {
        events.Invoke ();
    }
}
