// What the tests build App on in place of WPF, which Mono can't load: its base class and what its start
// names (the message box and Page1 of the start's last step, which the tests don't take).
namespace System.Windows
{
    public class Application
    {
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public static class MessageBox
    {
        public static void Show(string text)
        {
        }
    }
}

namespace System.Windows.Threading
{
}

namespace ControlCenter30
{
    public class Page1
    {
        public bool Topmost;

        public void Show()
        {
        }
    }
}
