using UnityEngine;

public static class Target
{
#if COMPLETE_VERSION
	public const bool completeVersion = true;
#else
	public const bool completeVersion = false;
#endif

#if WEB_VERSION
	public const bool webVersion = true;
#else
	public const bool webVersion = false;
#endif

#if STANDALONE_VERSION
	public const bool standaloneVersion = true;
#else
	public const bool standaloneVersion = false;
#endif

#if FREE_VERSION
	public const bool freeVersion = true;
#else
	public const bool freeVersion = false;
#endif
}
