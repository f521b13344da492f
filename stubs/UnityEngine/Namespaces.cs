// Stand-in for the Unity engine: UnityEngine.EventSystems and UnityEngine.Serialization are only named
// in using lines; one placeholder type in each lets those lines resolve.
namespace UnityEngine.EventSystems { internal static class Placeholder { } }
namespace UnityEngine.Serialization { internal static class Placeholder { } }
