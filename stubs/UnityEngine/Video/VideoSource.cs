// Plain stand-in for the engine's UnityEngine.Video.VideoSource.
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1
    }
}
