// What the tests build the app's plain classes on in place of WPF, which Mono can't load: the colour
// type KBModule uses, and the bases of the page and app partial classes that share Constants.cs with RWReg.
namespace System.Windows
{
    public class Application
    {
        public Collections.IDictionary Properties = new Collections.Hashtable();
        protected virtual void OnStartup(StartupEventArgs e) { }
    }

    public class StartupEventArgs : EventArgs
    {
        public string[] Args;
    }
}

namespace System.Windows.Controls
{
    public class UserControl { }
}

namespace System.Windows.Markup
{
    public interface IComponentConnector { }
    public interface IStyleConnector { }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;
        public static Color FromRgb(byte r, byte g, byte b) { return new Color { A = 255, R = r, G = g, B = b }; }
    }

    public static class Colors
    {
        public static Color White { get { return Color.FromRgb(255, 255, 255); } }
        public static Color Black { get { return Color.FromRgb(0, 0, 0); } }
    }
}
