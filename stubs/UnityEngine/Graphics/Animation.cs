// Plain stand-in of Unity's Animator (parameters kept and readable, no state machine), AnimatorStateInfo and StateMachineBehaviour.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();

        // Host readback: the name of every trigger set, in order.
        public List<string> firedTriggers { get; } = new List<string>();

        // CRC-32 of the UTF-8 name, as Unity's parameter and state ids.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            int id = (int)~crc;
            s_Names[id] = name;
            return id;
        }

        T Get<T>(int id) => m_Parameters.TryGetValue(id, out object v) && v is T t ? t : default;

        public void SetBool(string name, bool value) => m_Parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Parameters[id] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetFloat(string name, float value) => m_Parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Parameters[id] = value;
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(string name, int value) => m_Parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Parameters[id] = value;
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);

        // A trigger stays set (GetBool gives true) until reset; nothing consumes it.
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id)
        {
            m_Parameters[id] = true;
            firedTriggers.Add(s_Names.TryGetValue(id, out string name) ? name : id.ToString());
        }

        public void ResetTrigger(string name) => m_Parameters[StringToHash(name)] = false;
        public void ResetTrigger(int id) => m_Parameters[id] = false;
    }

    public struct AnimatorStateInfo
    {
        // For hosts and tests: a state named "Layer.State" or "State" (then in "Base Layer").
        public AnimatorStateInfo(string name, float normalizedTime)
        {
            string full = name.Contains(".") ? name : "Base Layer." + name;
            fullPathHash = Animator.StringToHash(full);
            shortNameHash = Animator.StringToHash(full.Substring(full.LastIndexOf('.') + 1));
            this.normalizedTime = normalizedTime;
        }

        public int fullPathHash { get; }
        public int shortNameHash { get; }
        public float normalizedTime { get; }

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == fullPathHash || h == shortNameHash;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
