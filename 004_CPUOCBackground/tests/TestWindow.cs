// What the tests build MainWindow on in place of WPF's Window, which Mono can't load: the window has no
// controls (mainwindow.xaml is empty), so its InitializeComponent has nothing to do.
namespace System.Windows
{
    public class Window
    {
    }
}

namespace System.Windows.Controls
{
}

namespace CPUOC_Background
{
    public partial class MainWindow
    {
        void InitializeComponent()
        {
        }
    }
}
