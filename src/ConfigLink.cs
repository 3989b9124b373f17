/*
 * Holds an update interval and an event that ForceUpdate raises on demand.
 */
using UnityEngine;

public class ConfigLink : MonoBehaviour
{
    public float updateTime = 0.1f;

    public event System.Action updateConfig;

    public void ForceUpdate()
    {
        if (updateConfig != null) updateConfig();
    }
}
