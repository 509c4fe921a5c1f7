// Plain stand-in for the engine's UnityEngine.Sprite: a blank named sprite (the art is not here).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Sprite()
        {
        }
    }
}
