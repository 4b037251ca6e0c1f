// Stand-in for Mirror's NetworkMessage and SceneMessage: messages are structs delivered in-process (see NetworkLoop).
namespace Mirror
{
    public interface NetworkMessage { }

    public enum SceneOperation : byte { Normal, LoadAdditive, UnloadAdditive }

    public struct SceneMessage : NetworkMessage
    {
        public string sceneName;
        public SceneOperation sceneOperation;
        public bool customHandling;
    }
}
