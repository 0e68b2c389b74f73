// Stand-in for the Unity engine namespaces UnityEngine.SceneManagement and UnityEngine.SocialPlatforms:
// the scripts name them in `using` lines but call nothing in them. A namespace exists for the compiler
// only when it holds a type, so each holds one internal placeholder that nothing uses.

namespace UnityEngine.SceneManagement
{
	/// <summary>Placeholder so the namespace exists; not part of the engine's API.</summary>
	internal static class NamespacePlaceholder
	{
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>Placeholder so the namespace exists; not part of the engine's API.</summary>
	internal static class NamespacePlaceholder
	{
	}
}
