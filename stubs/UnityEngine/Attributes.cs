// Stand-in for the Unity engine's script attributes and serialization callbacks (UnityEngine), for running the game's scripts without Unity.
using System;

namespace UnityEngine
{
    // Marks a non-public field as one that Unity saves (and Instantiate copies).
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    // The game also puts it on a property.
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header) { this.header = header; }
    }

    // OnAfterDeserialize is called when a scene is loaded (EngineHost.EndScene), on a clone
    // (Instantiate) and by JsonUtility.FromJson; OnBeforeSerialize by JsonUtility.ToJson.
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine.SocialPlatforms
{
    // The game imports the namespace and uses nothing in it.
    internal static class SocialPlatformsNamespace
    {
    }
}
