// Plain stand-in for CinemaDirector's CutsceneEventArgs.
using System;

namespace CinemaDirector
{
    public class CutsceneEventArgs : EventArgs
    {
    }
}
