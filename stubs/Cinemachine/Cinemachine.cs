// Plain stand-in of the Cinemachine package's virtual camera and noise (plain data: no brain moves cameras here), for running the game's scripts without Unity.
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineComponentBase : MonoBehaviour { }
    public class NoiseSettings : ScriptableObject { }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public NoiseSettings m_NoiseProfile;
        public float m_AmplitudeGain = 1f;
    }

    // Its pipeline components live on its own GameObject.
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int m_Priority = 10;
        public Transform LookAt;

        // A true null when there is none, so `??` works.
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            var component = GetComponent<T>();
            return component ? component : null;
        }

        public T AddCinemachineComponent<T>() where T : CinemachineComponentBase => gameObject.AddComponent<T>();
    }
}
