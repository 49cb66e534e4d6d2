// Plain stand-ins for parts of Microsoft Small Basic's library that Teleporter calls but
// that have nothing to do here: they let the program run and do nothing.
namespace Microsoft.SmallBasic.Library
{
    // No sound device here.
    public static class Sound
    {
        public static void PlayClick() { }
        public static void PlayChime() { }
    }

    // Teleporter opens no text window, so there is never one to wait on.
    public static class TextWindow
    {
        public static void PauseIfVisible() { }
    }
}

namespace Microsoft.SmallBasic.Library.Internal
{
    // The window starts when it is first used and ends with the program.
    public static class SmallBasicApplication
    {
        public static void BeginProgram() { }
        public static void EndProgram() { }
    }
}
