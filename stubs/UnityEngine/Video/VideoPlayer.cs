// Plain stand-in for the engine's UnityEngine.Video.VideoPlayer.
namespace UnityEngine.Video
{
    /// <summary>
    /// No video can be played here: Prepare() and Play() raise errorReceived on the next frame.
    /// </summary>
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        [SerializeField] private VideoSource m_Source = VideoSource.VideoClip;
        [SerializeField] private string m_Url = string.Empty;
        private bool m_ErrorPosted;

        public event ErrorEventHandler errorReceived;

        public VideoSource source
        {
            get { return m_Source; }
            set { m_Source = value; }
        }

        public string url
        {
            get { return m_Url; }
            set { m_Url = value ?? string.Empty; }
        }

        public void Prepare()
        {
            PostError();
        }

        public void Play()
        {
            PostError();
        }

        /// <summary>
        /// The url and source are never read, so every video fails here with the same message,
        /// while Unity's player plays a valid clip or URL.
        /// </summary>
        private void PostError()
        {
            if (m_ErrorPosted)
            {
                return;
            }
            m_ErrorPosted = true;
            EngineHost.PostNextFrame(() =>
            {
                m_ErrorPosted = false;
                if (this == null)
                {
                    return;
                }
                ErrorEventHandler handler = errorReceived;
                if (handler != null)
                {
                    handler(this, "Cannot read file.");
                }
            });
        }
    }
}
