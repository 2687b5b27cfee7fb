// Stand-in for Unity's Handheld: a full-screen movie request is kept (path, background colour,
// control mode) for the host to show; nothing is played, and the call returns at once as when
// the movie has ended.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Handheld
    {
        public struct MovieRequest
        {
            public string path;
            public Color bgColor;
            public FullScreenMovieControlMode controlMode;
        }

        static readonly List<MovieRequest> s_movies = new List<MovieRequest>();

        // Host/test: the movies asked for since the last Engine.Reset, in order (not Unity's).
        public static List<MovieRequest> Movies { get { return s_movies; } }

        public static bool PlayFullScreenMovie(string path)
        {
            return PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full);
        }

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            s_movies.Add(new MovieRequest { path = path, bgColor = bgColor, controlMode = controlMode });
            return true;
        }

        internal static void Reset() { s_movies.Clear(); }
    }

    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
}
