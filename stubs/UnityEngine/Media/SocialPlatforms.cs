// Stand-in for UnityEngine.SocialPlatforms: src only imports the namespace, so it holds one empty type.
namespace UnityEngine.SocialPlatforms
{
    public static class SocialPlatformsNamespace
    {
    }
}
