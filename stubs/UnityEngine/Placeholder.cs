// Stands in for the Unity engine (placeholder; filled by the engine stand-in).
namespace UnityEngine { }
