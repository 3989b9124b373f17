using System;
using UnityEngine;

namespace Shell
{
    /// <summary>
    /// A float value the inspector sets.
    /// </summary>
    [Serializable]
    public class FloatReference
    {
        [SerializeField] private float m_Value;

        public FloatReference() { }
        public FloatReference(float value) { m_Value = value; }

        public float Value => m_Value;

        public static implicit operator float(FloatReference reference) => reference.m_Value;
    }

    /// <summary>
    /// A bool value the inspector sets.
    /// </summary>
    [Serializable]
    public class BoolReference
    {
        [SerializeField] private bool m_Value;

        public BoolReference() { }
        public BoolReference(bool value) { m_Value = value; }

        public static implicit operator bool(BoolReference reference) => reference.m_Value;
    }

    /// <summary>
    /// An int value the inspector sets.
    /// </summary>
    [Serializable]
    public class IntegerReference
    {
        [SerializeField] private int m_Value;

        public int Value => m_Value;
    }

    /// <summary>
    /// One layer by index; Mask is its bit for culling masks.
    /// </summary>
    [Serializable]
    public class SingleUnityLayer
    {
        [SerializeField] private int m_LayerIndex;

        public SingleUnityLayer() { }
        public SingleUnityLayer(int layerIndex) { m_LayerIndex = layerIndex; }

        public int LayerIndex => m_LayerIndex;
        public int Mask => 1 << m_LayerIndex;

        public void Set(int layerIndex)
        {
            m_LayerIndex = layerIndex;
        }
    }
}
