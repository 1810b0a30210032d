// What the tests build MainWindow on in place of WPF's Window, which Mono can't load: the window has no
// controls, so its InitializeComponent has nothing to do.
namespace System.Windows
{
    public class Window
    {
    }
}

namespace RunAutoInstall
{
    public partial class MainWindow
    {
        void InitializeComponent()
        {
        }
    }
}
