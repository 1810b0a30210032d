/*
 * Holds the state fields and native bindings of the keyboard-lighting page. The three cdecl entry
 * points in perkey_api.dll take plain bytes, so colour and effect values must fit 0–255 before being
 * passed.
 */
namespace CC {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Runtime.InteropServices;
    using System;
    /// <summary>
    /// Page_LED_Device.xaml 的交互逻辑
    /// </summary>
    public partial class Page_LED_Device : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector,
        System.Windows.Markup.IStyleConnector {

        private int KBType = 0;
        private int PerKeyType = 0;
        private int PerKeyLang = 0;

        private bool txt_color_isKeyboardFocus = false;
        private bool sleep_timer_init = false;

        private const int MIN_KB_SLEEP_TIME = 5;
        private const int DEFAULT_SLEEP_TIME = 30;

        private Point start_point;
        private Point end_point;
        private bool is_mouse_trigger = false;
        bool x170LightBar_InitStatus = false;

        /// <summary>
        /// The returned native pointer is passed through untouched; nothing here reads it.
        /// </summary>
        [DllImport("perkey_api.dll", EntryPoint = "InitPerkeyIo", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr InitPerkeyIo();

        [DllImport("perkey_api.dll", EntryPoint = "SetLEDStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetLEDStatus(byte cmd, byte data0, byte data1, byte data2, byte data3);

        /// <summary>
        /// A byte array is pinned and passed as a pointer, so native writes land in arr; size is a
        /// byte, so the stated buffer length cannot exceed 255.
        /// </summary>
        [DllImport("perkey_api.dll", EntryPoint = "GetLedData", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetLedData(byte cmd, byte type, byte[] arr, byte size);
    }
}
