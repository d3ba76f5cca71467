// Stand-in for the in-game debug console (namespace Opencoding.Console), which is not here: it only
// keeps whether it was asked to show.
namespace Opencoding.Console
{
    public class DebugConsole
    {
        public static DebugConsole Instance { get; } = new DebugConsole();
        public bool IsVisible { get; set; }
        public void ShowConsoleInstantly() => IsVisible = true;
    }
}
