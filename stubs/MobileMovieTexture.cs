// Stand-in for the MobileMovieTexture plug-in (namespace MMT): no video is decoded; it counts the
// seconds played, starting on its own at Start.
using UnityEngine;

namespace MMT
{
    public class MobileMovieTexture : MonoBehaviour
    {
        /// <summary>Seconds played.</summary>
        public double playPosition;
        bool m_playing;

        void Start() => Play();

        void Update()
        {
            if (m_playing) playPosition += Time.deltaTime;
        }

        public void Play() => m_playing = true;

        public void Stop()
        {
            m_playing = false;
            playPosition = 0;
        }
    }
}
