/*
 * Configuration singleton that holds a Transition prefab and, at startup, instantiates it once as
 * a persistent object exposed through CurrentTranstion.
 */
using Shell;
using UnityEngine;

public class TansitionConfig : RuntimeConfigurableSingleton<TansitionConfig>
{
    [SerializeField] private Transition  m_TransitionType;
    [HideInInspector] [SerializeField] private Transition m_Instance;

    public static Transition CurrentTranstion { get { return Instance.m_Instance; } }

    [RuntimeInitializeOnLoadMethod]
    static void AutoCreateInstance()
    {
        // With no prefab assigned nothing is created, and Transition.ChangeTo then loads scenes
        // directly.
        if (!Instance.m_TransitionType) return;
        if (Instance.m_Instance) return;

        Instance.m_Instance = Instantiate(Instance.m_TransitionType);
        // Copying the prefab name drops the "(Clone)" suffix Unity adds to instantiated objects.
        Instance.m_Instance.name = Instance.m_TransitionType.name;
        DontDestroyOnLoad(Instance.m_Instance);        
    }

    protected override void OnInstanceLoad()
    {
        
    }
}
