/*
 * Sets up and refreshes a keyboard-lighting settings page from what the KB object reports about
 * the attached device. Init_UI reads the keyboard type once into KBType. It then does the
 * following in order: removes the mode panels that type does not use, sets the brightness scale,
 * applies the key layout through UpdateKBLayout, and runs first-run setup before KB.Init. After
 * that it applies the skin and palette colours, shows or removes the logo, light-bar, boot-effect
 * and X170 controls, fills the combo-box sources and subscribes to KB events. Open_UI runs
 * afterwards each time the page is shown and reloads brightness, sleep-timer and colour readouts,
 * branching on the same KBType. Close_UI and ClosingUIEvent both call KB.Closing before the page
 * is hidden or the process exits.
 */
using CC.Device;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;


namespace CC
{
    /// <summary>
    /// Interaction logic for Page_LED_Device.xaml
    /// </summary>
    public partial class Page_LED_Device : UserControl
    {
        /// <summary>
        /// Single device-access object shared by every method here; Init_UI subscribes to its
        /// UpdateBrightness, UpdateUILanguage and CloseUI events.
        /// </summary>
        static KBModule KB = new KBModule();
        /// <summary>
        /// Only initialised in Init_UI, and only when KB reports X170 light-bar support; if its
        /// Init fails, the X170 mode panel is removed.
        /// </summary>
        CC.Device.LightBar_X170 X170LB = new CC.Device.LightBar_X170();

        Rectangle myRect = new Rectangle();
        /// <summary>
        /// Screen bounds of every visible key checkbox, filled by GetAllKeyLocation in Init_UI for
        /// per-key keyboards only.
        /// </summary>
        List<KeyBoardLocation> kbl = new List<KeyBoardLocation>();
        List<KeyBoardLocation> kbl_last_time = new List<KeyBoardLocation>();
        List<KeyBoardLocation> kbl_keep = new List<KeyBoardLocation>();

        public Page_LED_Device()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Expects Init_UI to have run first, because every keyboard branch below depends on the
        /// KBType value it stores; with KBType None, only the logo, light-bar and boot-effect parts
        /// run.
        /// </summary>
        public void Open_UI()
        {
            main.Visibility = Visibility.Visible;
            if (KBType != (int)(Device.Type.None))
            {
                UpdateBrightnessUI();
                UpdateSleepTimerUI();
                // Raised only after UpdateSleepTimerUI has filled the sleep-timer controls from
                // the device.
                sleep_timer_init = true;

                // The literals 2 and 6 are compared directly against KBType, matching the same
                // literal cases in Init_UI's switch.
                if (KBType == 2)
                {
                    InitRgbStackPanel();
                }
                if (KBType == (int)(Device.Type.KB_Perkey))
                {
                    UpdateSpeedUI();
                    UpdateRGBText();
                }
                if (KBType.Equals(6))
                {
                    // Shows the three channels of the colour from GetRGBLeftColor as text, then
                    // refreshes the whole-keyboard controls.
                    SetRGBText(KB.GetRGBLeftColor().R.ToString(), KB.GetRGBLeftColor().G.ToString(), KB.GetRGBLeftColor().B.ToString());
                    UpdateAllKBUI();
                }
                // Runs for any detected keyboard type, using the current brightness read from KB.
                UpdateGridColor(KB.GetBrightness());
            }

            // The logo and light-bar swatches are refreshed regardless of keyboard type, so they
            // update even when no keyboard was detected.
            if (KB.SupportLogo())
            {
                ShowLogoColor.Fill = new SolidColorBrush(Color.FromRgb(KB.GetRGBLogoColor().R, KB.GetRGBLogoColor().G, KB.GetRGBLogoColor().B));
            }
            if (KB.SupportLightbar())
            {
                ShowLightBar.Fill = new SolidColorBrush(Color.FromRgb(KB.GetRGBLightBarColor().R, KB.GetRGBLightBarColor().G, KB.GetRGBLightBarColor().B));
            }

            if (KB.SupportOverrideBootEffect())
            {
                // Any non-zero OverrideBootEffect ticks the box and only exactly 0 clears it; when
                // the feature is unsupported, the checkbox is left as is because Init_UI has
                // already hidden it.
                if (KB.OverrideBootEffect != 0)
                {
                    ChkKBSelectBootEffect.IsChecked = true;
                }
                else
                {
                    ChkKBSelectBootEffect.IsChecked = false;
                }

            }
        }

        /// <summary>
        /// Closes the device through KB before hiding the page; the event handlers attached in
        /// Init_UI remain attached afterwards.
        /// </summary>
        public void Close_UI()
        {
            KB.Closing();
            main.Visibility = Visibility.Hidden;
            // Forces a full collection, then blocks until the finalizers queued by that collection
            // have run, before returning to the caller.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Handler for KB.CloseUI. The work is queued on this page's Dispatcher with BeginInvoke,
        /// so it runs on the UI thread and the handler itself returns at once. KB.Closing runs
        /// before Environment.Exit ends the process with the current exit code.
        /// </summary>
        public void ClosingUIEvent(Object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                KB.Closing();
                Environment.Exit(Environment.ExitCode);
            }));
        }

        /// <summary>
        /// Picks between alternative key checkboxes for layout index 0 to 3 by toggling Visibility
        /// and setting Tag strings; any other value falls to default and changes nothing. Each case
        /// sets only the controls it names and nothing resets the rest, so the result is the XAML
        /// defaults plus the controls one call sets. For example, value 1 hides the combined
        /// checkBox_key_6d6f, shows the single checkBox_key_6f, and tags checkBox_key_aa "Alt Gr".
        /// </summary>
        private void UpdateKBLayout(int value)
        {
            switch (value)
            {
                case 0:
                    checkBox_key_6d6f.Visibility = System.Windows.Visibility.Visible;
                    checkBox_key_6f.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_6e.Visibility = System.Windows.Visibility.Hidden;

                    checkBox_key_ab.Visibility = System.Windows.Visibility.Visible;
                    checkBox_key_ab1.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_aa.Tag = "Alt";

                    checkBox_key_4e4f.Visibility = System.Windows.Visibility.Visible;
                    checkBox_key_82.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_a5.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_80.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_8082.Visibility = System.Windows.Visibility.Visible;

                    checkBox_key_8d8e.Tag = "US";
                    checkBox_key_6c.Tag = "US";
                    // In cases 0 to 2 the checkBox_key_8a_BR alternative stays hidden; only case 3
                    // shows it.
                    checkBox_key_8a_BR.Visibility = System.Windows.Visibility.Hidden;// ABNT2 only for BR
                    break;
                case 1:
                    checkBox_key_6d6f.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_6f.Visibility = System.Windows.Visibility.Visible;

                    checkBox_key_4e4f.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_82.Visibility = System.Windows.Visibility.Visible;
                    checkBox_key_a5.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_80.Visibility = System.Windows.Visibility.Visible;
                    checkBox_key_8082.Visibility = System.Windows.Visibility.Hidden;

                    checkBox_key_8d8e.Tag = "UK";
                    checkBox_key_6c.Tag = "UK";
                    checkBox_key_6e.Tag = "UK";
                    checkBox_key_aa.Tag = "Alt Gr";
                    checkBox_key_8a_BR.Visibility = System.Windows.Visibility.Hidden;// ABNT2 only for BR
                    break;
                // Case 2 swaps several combined keys for single ones and tags a group of keys
                // "JB"; it also sets the Content of checkBox_key_6e, which no other case does.
                case 2:
                    checkBox_key_6d6f.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_6f.Visibility = System.Windows.Visibility.Visible;

                    checkBox_key_a5a9.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_a5.Visibility = System.Windows.Visibility.Visible;

                    checkBox_key_4e4f.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_82.Visibility = System.Windows.Visibility.Hidden;

                    checkBox_key_2e2f.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_8d8e.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_80.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_8082.Visibility = System.Windows.Visibility.Visible;

                    checkBox_key_8d8e.Tag = "US";

                    checkBox_key_20.Tag = "JB";
                    checkBox_key_2b.Tag = "JB";
                    checkBox_key_2d.Tag = "JB";
                    checkBox_key_2e.Tag = "JB";
                    checkBox_key_aa.Tag = "JB";
                    checkBox_key_ab.Tag = "Alt";
                    checkBox_key_4c.Tag = "JB";
                    checkBox_key_4d.Tag = "JB";
                    checkBox_key_6b.Tag = "JB";
                    checkBox_key_6c.Tag = "JB";
                    checkBox_key_6e.Tag = "JB";
                    checkBox_key_6e.Content = "6e";
                    checkBox_key_8d_JP.Tag = "JB";
                    checkBox_key_ac.Tag = "JB";
                    checkBox_key_8a_BR.Visibility = System.Windows.Visibility.Hidden;//ABNT2 only for BR

                    // For this keyboard variant in layout 2, a block of standard keys is hidden
                    // and their _JP3C counterparts shown, and the right partial-zone radio is
                    // widened to 400 to match.
                    if (KB.IsCustom3ColKB())
                    {
                        checkBox_key_8e.Visibility = System.Windows.Visibility.Hidden;
                        checkBox_key_8f.Visibility = System.Windows.Visibility.Hidden;
                        checkBox_key_ae.Visibility = System.Windows.Visibility.Hidden;
                        checkBox_key_af.Visibility = System.Windows.Visibility.Hidden;
                        checkBox_key_b0.Visibility = System.Windows.Visibility.Hidden;
                        checkBox_key_b1.Visibility = System.Windows.Visibility.Hidden;
                        checkBox_key_b2.Visibility = System.Windows.Visibility.Hidden;

                        checkBox_key_10.Visibility = System.Windows.Visibility.Hidden;
                        checkBox_key_11.Visibility = System.Windows.Visibility.Hidden;
                        checkBox_key_12.Visibility = System.Windows.Visibility.Hidden;
                        checkBox_key_13.Visibility = System.Windows.Visibility.Hidden;

                        checkBox_key_30.Visibility = System.Windows.Visibility.Hidden;
                        checkBox_key_31.Visibility = System.Windows.Visibility.Hidden;
                        checkBox_key_32.Visibility = System.Windows.Visibility.Hidden;
                        checkBox_key_33.Visibility = System.Windows.Visibility.Hidden;

                        checkBox_key_5373.Visibility = System.Windows.Visibility.Hidden;
                        checkBox_key_93b3.Visibility = System.Windows.Visibility.Hidden;

                        checkBox_key_10_JP3C.Visibility = System.Windows.Visibility.Visible;
                        checkBox_key_11_JP3C.Visibility = System.Windows.Visibility.Visible;
                        checkBox_key_12_JP3C.Visibility = System.Windows.Visibility.Visible;

                        checkBox_key_30_JP3C.Visibility = System.Windows.Visibility.Visible;
                        checkBox_key_31_JP3C.Visibility = System.Windows.Visibility.Visible;
                        checkBox_key_32_JP3C.Visibility = System.Windows.Visibility.Visible;
                        checkBox_key_b1_JP3C.Visibility = System.Windows.Visibility.Visible;
                        checkBox_key_b2_JP3C.Visibility = System.Windows.Visibility.Visible;
                        checkBox_key_b3_JP3C.Visibility = System.Windows.Visibility.Visible;
                        checkBox_key_8f_JP3C.Visibility = System.Windows.Visibility.Visible;
                        checkBox_key_ae_JP3C.Visibility = System.Windows.Visibility.Visible;
                        checkBox_key_af_JP3C.Visibility = System.Windows.Visibility.Visible;
                        checkBox_key_b0_JP3C.Visibility = System.Windows.Visibility.Visible;

                        checkBox_key_8d8e_JP3C.Visibility = System.Windows.Visibility.Visible;

                        RB_KB_Partial_right.Width = 400;
                    }
                    break;

                // Case 3 replaces checkBox_key_8a with checkBox_key_8a_BR, tags the affected keys
                // "BR", and splits the combined checkBox_key_5373 into separate checkBox_key_53
                // and checkBox_key_73 keys.
                case 3:
                    checkBox_key_6d6f.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_6f.Visibility = System.Windows.Visibility.Visible;

                    checkBox_key_4e4f.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_82.Visibility = System.Windows.Visibility.Visible;
                    checkBox_key_80.Visibility = System.Windows.Visibility.Visible;
                    checkBox_key_8082.Visibility = System.Windows.Visibility.Hidden;

                    checkBox_key_8d8e.Tag = "UK";
                    checkBox_key_aa.Tag = "Alt Gr";
                    checkBox_key_4c.Tag = "BR";
                    checkBox_key_4d.Tag = "BR";
                    checkBox_key_6b.Tag = "BR";
                    checkBox_key_6c.Tag = "BR";
                    checkBox_key_6e.Tag = "BR";
                    checkBox_key_8c.Tag = "BR";
                    checkBox_key_8a.Visibility = System.Windows.Visibility.Hidden;

                    checkBox_key_8d_BR.Tag = "BR";
                    checkBox_key_8e.Tag = "BR";
                    checkBox_key_6061.Tag = "BR";

                    checkBox_key_8a_BR.Visibility = System.Windows.Visibility.Visible;
                    checkBox_key_8a.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_8b.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_8c.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_8d8e.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_a5.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_5373.Visibility = System.Windows.Visibility.Hidden;
                    checkBox_key_53.Visibility = System.Windows.Visibility.Visible;
                    checkBox_key_73.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Must run once before Open_UI, because it stores KBType from KB.GetKBType, which Open_UI
        /// branches on. Non-per-key types take their layout index from
        /// Global.Flexikey_LED_Language, while the per-key type reads its index from the device.
        /// </summary>
        public void Init_UI()
        {
            KBType = KB.GetKBType();
            int keyboard_layer = Global.Flexikey_LED_Language;

            switch (KBType)
            {
                // With no keyboard, all three keyboard mode panels are removed, so only the
                // around-device and X170 panels can remain, and only if their features are
                // supported.
                case (int)(Device.Type.None):
                    SP_LED_Mode.Children.Remove(SP_RB_Keyboard_PerKey);
                    SP_LED_Mode.Children.Remove(SP_RB_Keyboard_RGB);
                    SP_LED_Mode.Children.Remove(SP_RB_Keyboard_White);
                    RB_LEDMode_Perkey_Effect.IsChecked = false;
                    break;

                // Keeps only the White panel. Brightness is set to two levels unless KB reports
                // six-level white support; in that case InitBrightnessUI is not called and the
                // slider keeps its XAML maximum.
                case 1:
                    Show_UI_KB_ALL(true);
                    Show_UI_Perkey(0);
                        
                    SP_LED_Mode.Children.Remove(SP_RB_Keyboard_PerKey);
                    SP_LED_Mode.Children.Remove(SP_RB_Keyboard_RGB);
                    grid_LED_Speed.Visibility = System.Windows.Visibility.Hidden;
                    Canvas_Perkey_Effect.Visibility = System.Windows.Visibility.Hidden;
                    grid_color.Visibility = System.Windows.Visibility.Hidden;
                    RB_LEDMode_Perkey_Effect.IsChecked = false;
                    RB_LEDMode_White.IsChecked = true;
                    if (!KB.SupportWhiteKB6Level())
                    {
                        InitBrightnessUI(2);
                    }
                    // Initialize or any other first run
                    if (Global.RW_REG.IsFirstRun.Equals(1) || KB.GetCurrentAppVersion().Equals("0.0.0.0"))
                    {
                        KB.FirstRun();
                        Global.RW_REG.IsFirstRun = 0;
                    }

                    KB.Init();
                    // In this branch the layout is applied after KB.Init, whereas types 2,
                    // per-key, 6 and 22 apply it before.
                    UpdateKBLayout(keyboard_layer);
                    break;

                // Keeps only the RGB panel, preselects the whole-keyboard radio and uses four
                // brightness levels.
                case 2:
                    Show_UI_Perkey(0);
                    Show_UI_KB_ALL(true);
                    RB_LEDMode_KB_ALL.IsChecked = true;

                    SP_LED_Mode.Children.Remove(SP_RB_Keyboard_PerKey);
                    SP_LED_Mode.Children.Remove(SP_RB_Keyboard_White);

                    InitBrightnessUI(4);

                    UpdateKBLayout(keyboard_layer);

                    // Initialize or any other first run
                    if (Global.RW_REG.IsFirstRun.Equals(1) || KB.GetCurrentAppVersion().Equals("0.0.0.0"))
                    {
                        KB.FirstRun();
                        Global.RW_REG.IsFirstRun = 0;
                    }

                    KB.Init();
                    break;

                // Keeps only the PerKey panel and hides the whole, partial and effect controls.
                // InitPerkeyIo is called before GetPerkeyLayoutInfo, which reads the layout byte
                // from the device into PerKeyType and PerKeyLang.
                case (int)(Device.Type.KB_Perkey):
                    Show_UI_KB_ALL(false);
                    Show_UI_KB_Partial(false);
                    Show_UI_KB_Effect(false);
                    SP_LED_Mode.Children.Remove(SP_RB_Keyboard_RGB);
                    SP_LED_Mode.Children.Remove(SP_RB_Keyboard_White);

                    InitBrightnessUI(4);
                    InitPerkeyIo();
                    GetPerkeyLayoutInfo(ref PerKeyType, ref PerKeyLang);

                    UpdateKBLayout(PerKeyLang);

                    // Initialize or any other first run
                    if (Global.RW_REG.IsFirstRun.Equals(1) || KB.GetCurrentAppVersion().Equals("0.0.0.0"))
                    {
                        KB.FirstRun();
                        Global.RW_REG.IsFirstRun = 0;
                        // The default static colour is applied only during first run and only when
                        // KB reports custom-static support.
                        if (KB.SupportPerkeyCustomStatic())
                        {
                            PerkeyFirstRunStaticColor(KB.PerkeyCustomDefaultStaticColor());
                        }
                    }

                    KB.Init();

                    // Exactly one of the two sets of effect canvases stays visible: the _V1p19 set
                    // when KB reports the new effects, the plain set otherwise.
                    if (KB.SupportPerkeyNewEffect())
                    {
                        canvas_perkey_Wave.Visibility = System.Windows.Visibility.Hidden;
                        canvas_perkey_Scan.Visibility = System.Windows.Visibility.Hidden;
                        canvas_perkey_Random.Visibility = System.Windows.Visibility.Hidden;
                        canvas_perkey_Snake.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        canvas_perkey_Wave_V1p19.Visibility = System.Windows.Visibility.Hidden;
                        canvas_perkey_Scan_V1p19.Visibility = System.Windows.Visibility.Hidden;
                        canvas_perkey_Random_V1p19.Visibility = System.Windows.Visibility.Hidden;
                        canvas_perkey_Snake_V1p19.Visibility = System.Windows.Visibility.Hidden;
                    }
                    // A StaticStatus of 1 selects per-key view 1 and any other value selects view
                    // 2; the non-per-key types use view 0.
                    if (KB.StaticStatus.Equals(1))
                    {
                        // Per-key Custom Static Mode
                        Show_UI_Perkey(1);
                    }
                    else
                    {
                        Show_UI_Perkey(2);
                    }
                    break;

                // Keeps only the White panel. The separate and ten-colour pickers and the mode
                // rectangles are replaced by the whole-keyboard picker, and BTN_color_picker is
                // disabled.
                case 6:
                    Show_UI_KB_ALL(true);
                    Show_UI_Perkey(0);
                    SP_LED_Mode.Children.Remove(SP_RB_Keyboard_PerKey);
                    SP_LED_Mode.Children.Remove(SP_RB_Keyboard_RGB);
                    grid_LED_Speed.Visibility = System.Windows.Visibility.Hidden;
                    Canvas_Perkey_Effect.Visibility = System.Windows.Visibility.Hidden;
                    BTN_color_picker.IsEnabled = false;
                    RB_LEDMode_White.IsChecked = true;

                    InitBrightnessUI(4);
                    grid_color_picker.Visibility = System.Windows.Visibility.Hidden;
                    grud_10_color_picker.Visibility = System.Windows.Visibility.Hidden;
                    grid_color_picker_Whole.Visibility = System.Windows.Visibility.Visible;
                    canvas_color__picker_text.Visibility = System.Windows.Visibility.Hidden;
                    ModeRectTop.Visibility = System.Windows.Visibility.Hidden;
                    ModeRect.Visibility = System.Windows.Visibility.Hidden;
                    ModeRectBottom.Visibility = System.Windows.Visibility.Hidden;


                    UpdateKBLayout(keyboard_layer);

                    RB_LEDMode_Perkey_Effect.IsChecked = false;
                    RB_LEDMode_White.IsChecked = true;

                    // Initialize or any other first run
                    if (Global.RW_REG.IsFirstRun.Equals(1) || KB.GetCurrentAppVersion().Equals("0.0.0.0"))
                    {
                        KB.FirstRun();
                        Global.RW_REG.IsFirstRun = 0;
                    }

                    KB.Init();
                    break;

                // Same panel pruning as type 1, but it always uses four brightness levels and has
                // no six-level check.
                case 22:
                    Show_UI_KB_ALL(true);
                    Show_UI_Perkey(0);

                    SP_LED_Mode.Children.Remove(SP_RB_Keyboard_PerKey);
                    SP_LED_Mode.Children.Remove(SP_RB_Keyboard_RGB);
                    grid_LED_Speed.Visibility = System.Windows.Visibility.Hidden;
                    Canvas_Perkey_Effect.Visibility = System.Windows.Visibility.Hidden;
                    grid_color.Visibility = System.Windows.Visibility.Hidden;
                    RB_LEDMode_White.IsChecked = true;

                    InitBrightnessUI(4);

                    // key layout language

                    UpdateKBLayout(keyboard_layer);

                    // Initialize or any other first run
                    if (Global.RW_REG.IsFirstRun.Equals(1) || KB.GetCurrentAppVersion().Equals("0.0.0.0"))
                    {
                        KB.FirstRun();
                        Global.RW_REG.IsFirstRun = 0;
                    }

                    KB.Init();

                    break;

                default:
                    break;

            }// end of switch (KBType)

            // A black skin colour is treated as "no custom skin", so the border keeps its XAML
            // brush; any non-zero channel replaces it with an opaque brush.
            Color skin = KB.CustomMainSkin();
            if (skin.R != 0 || skin.G != 0 || skin.B != 0)
            {
                userControl.BorderBrush = new SolidColorBrush(Color.FromArgb(255, skin.R, skin.G, skin.B));
            }
            // Sized to the ten palette buttons; GetPalette fills it by reference, and index 0 to 9
            // maps in order from pink through black.
            Color[] paletteColors = new Color[10];

            KB.GetPalette(ref paletteColors);

            for (int i = 0; i < 10; i++)
            {
                // A black palette entry leaves that button's XAML border unchanged; for example,
                // paletteColors[3] of (10,20,30) recolours the sky-blue button, while (0,0,0) does nothing.
                if (paletteColors[i].R != 0 || paletteColors[i].G != 0 || paletteColors[i].B != 0)
                {
                    Brush palette = new SolidColorBrush(Color.FromArgb(255, paletteColors[i].R, paletteColors[i].G, paletteColors[i].B));
                    if (i.Equals(0))
                    {
                        this.BTN_color_plate_pink.BorderBrush = palette;
                    }
                    if (i.Equals(1))
                    {
                        this.BTN_color_plate_purple.BorderBrush = palette;
                    }
                    if (i.Equals(2))
                    {
                        this.BTN_color_plate_bule.BorderBrush = palette;
                    }
                    if (i.Equals(3))
                    {
                        this.BTN_color_plate_sky_blue.BorderBrush = palette;
                    }
                    if (i.Equals(4))
                    {
                        this.BTN_color_plate_green.BorderBrush = palette;
                    }
                    if (i.Equals(5))
                    {
                        this.BTN_color_plate_yellow.BorderBrush = palette;
                    }
                    if (i.Equals(6))
                    {
                        this.BTN_color_plate_orange.BorderBrush = palette;
                    }
                    if (i.Equals(7))
                    {
                        this.BTN_color_plate_red.BorderBrush = palette;
                    }
                    if (i.Equals(8))
                    {
                        this.BTN_color_plate_white.BorderBrush = palette;
                    }
                    if (i.Equals(9))
                    {
                        this.BTN_color_plate_black.BorderBrush = palette;
                    }

                }
            }

            // Custom IDs 1, 5 and 6 each swap the whole-keyboard picker image, and only for type
            // 6, the sole type that shows grid_color_picker_Whole; other IDs keep the XAML image.
            switch (KB.CustomID())
            {
                case 1:
                    if (KBType.Equals(6))
                    {
                        BitmapImage cp_whole = new BitmapImage();
                        cp_whole.BeginInit();
                        cp_whole.UriSource = new Uri("Image/Page_LEDdevice/Color_Picker/15color_plate_custom1.png", UriKind.Relative);
                        cp_whole.EndInit();
                        image_color_picker_whole.Source = cp_whole;
                    }
                    break;
                case 5:
                    if (KBType.Equals(6))
                    {
                        BitmapImage cp_whole = new BitmapImage();
                        cp_whole.BeginInit();
                        cp_whole.UriSource = new Uri("Image/Page_LEDdevice/Color_Picker/15color_plate_custom5.png", UriKind.Relative);
                        cp_whole.EndInit();
                        image_color_picker_whole.Source = cp_whole;
                    }
                    break;
                case 6:
                    if (KBType.Equals(6))
                    {
                        BitmapImage cp_whole = new BitmapImage();
                        cp_whole.BeginInit();
                        cp_whole.UriSource = new Uri("Image/Page_LEDdevice/Color_Picker/16color_plate_layer4.png", UriKind.Relative);
                        cp_whole.EndInit();
                        image_color_picker_whole.Source = cp_whole;
                    }
                    break;
                default:
                    break;
            }
            // The around-device panel is shown when either feature exists, each unsupported radio
            // is removed from it, and the whole panel is removed when neither exists.
            if (KB.SupportLogo())
            {
                SP_RB_Around_Device.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                SP_RB_Around_Device.Children.Remove(RB_LEDMode_LOGO);
            }

            if (KB.SupportLightbar())
            {
                SP_RB_Around_Device.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                SP_RB_Around_Device.Children.Remove(RB_LEDMode_LightBar);
            }

            if (!KB.SupportLogo() && !KB.SupportLightbar())
            {
                SP_LED_Mode.Children.Remove(SP_RB_Around_Device);
            }

            if (KB.SupportOverrideBootEffect())
            {
                ChkKBSelectBootEffect.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                ChkKBSelectBootEffect.Visibility = System.Windows.Visibility.Hidden;
            }

            // One list holding 0 to 255 is shared as ItemsSource by all three channel combo boxes.
            List<int> colour_value = new List<int>();
            for (int i = 0; i < 256; i++)
            {
                colour_value.Add(i);
            }
            txt_color_red.ItemsSource = colour_value;
            txt_color_green.ItemsSource = colour_value;
            txt_color_blue.ItemsSource = colour_value;

            // Runs after UpdateKBLayout, so keys hidden by the layout are excluded from kbl.
            if (KBType == (int)(Device.Type.KB_Perkey))
            {
                kbl = GetAllKeyLocation();
            }

            // Seconds and minutes share one 0 to 59 list and hours offer only 0 and 1, which caps
            // a custom timer at 1:59:59.
            List<int> sleeptimer_sec_list = new List<int>();
            for (int i = 0; i < 60; i++)
            {
                sleeptimer_sec_list.Add(i);
            }
            SleepTimerSecCustom.ItemsSource = sleeptimer_sec_list;
            SleepTimerMinCustom.ItemsSource = sleeptimer_sec_list;
            List<int> sleeptimer_hour_list = new List<int>();
            for (int i = 0; i < 2; i++)
            {
                sleeptimer_hour_list.Add(i);
            }
            SleepTimerHourCustom.ItemsSource = sleeptimer_hour_list;

            // The saved sleep timer is loaded only when a keyboard was detected.
            if (KBType != (int)(Device.Type.None))
            {
                LoadKBSleepTimer();
            }

            LoadMultiLang();

            // Each call to Init_UI adds these handlers again, so it is expected to run once per
            // page.
            KB.UpdateBrightness += UpdateBrightnessEvent;
            KB.UpdateUILanguage += UpdateUILanguageEvent;
            KB.CloseUI += ClosingUIEvent;


            // The X170 panel survives only when KB reports support and X170LB.Init returns true;
            // x170LightBar_InitStatus records that success.
            if (KB.SupportLightbar_x170())
            {
                if (X170LB.Init())
                {
                    x170LightBar_InitStatus = true;
                }
                else
                {
                    SP_LED_Mode.Children.Remove(SP_RB_X170_Device);
                }
            }
            else
            {
                SP_LED_Mode.Children.Remove(SP_RB_X170_Device);
            }
        }

        /// <summary>
        /// Handles only 2 and 4; any other level leaves the slider maximum and tick labels as in
        /// XAML. With four levels, the labels sit at top margins 29.75, 108.5, 187 and 265, about
        /// 78 apart, and the fifth is collapsed. With two levels, only the labels at 29.75 and 187
        /// remain.
        /// </summary>
        private void InitBrightnessUI(int level)
        {
            if (level.Equals(2))
            {
                KbBrightnessSlider.Maximum = level;
                brightness_5_tb.Visibility = System.Windows.Visibility.Collapsed;
                brightness_4_tb.Visibility = System.Windows.Visibility.Collapsed;
                brightness_3_tb.Visibility = System.Windows.Visibility.Collapsed;
                brightness_2_tb.Margin = new Thickness(0, 29.75, 10, 0);
                brightness_1_tb.Margin = new Thickness(0, 187, 10, 0);
            }
            else if (level.Equals(4))
            {
                KbBrightnessSlider.Maximum = level;
                brightness_5_tb.Visibility = System.Windows.Visibility.Collapsed;
                brightness_4_tb.Margin = new Thickness(0, 29.75, 10, 0);
                brightness_3_tb.Margin = new Thickness(0, 108.5, 10, 0);
                brightness_2_tb.Margin = new Thickness(0, 187, 10, 0);
                brightness_1_tb.Margin = new Thickness(0, 265, 10, 0);
            }
        }
        /// <summary>
        /// Reads one byte via GetLedData and splits it into nibbles: the low four bits are the
        /// language and the high four bits the type. For example, 0x23 gives language 3 and type 2.
        /// The language feeds UpdateKBLayout, so values above 3 leave the layout unchanged.
        /// </summary>
        private void GetPerkeyLayoutInfo(ref int _perkey_type, ref int _perkey_language)
        {
            byte[] _res = new byte[1];
            GetLedData(17, 1, _res, Convert.ToByte(_res.Length));
            _perkey_language = _res[0] & 0x0F;
            _perkey_type = (_res[0] >> 4) & 0x0F;
        }
        /// <summary>
        /// Builds a rectangle for each visible key, offset by canvas_KB_layout's margin so all keys
        /// share one coordinate frame. Every child of canvas_kb has to be a CheckBox, since foreach
        /// casts each one. Only Visible counts; Hidden and Collapsed keys are skipped. For example,
        /// Canvas.Left 100, margin left 20 and width 40 give LeftPoint 120 and RightPoint 160.
        /// </summary>
        private List<KeyBoardLocation> GetAllKeyLocation()
        {
            List<KeyBoardLocation> new_kbl = new List<KeyBoardLocation>();

            foreach (CheckBox cb in canvas_kb.Children)
            {

                if (cb.Visibility == System.Windows.Visibility.Visible)
                {
                    double LeftRate = canvas_KB_layout.Margin.Left;
                    double TopRate = canvas_KB_layout.Margin.Top;
                    var CheckboxLeftPoint = cb.GetValue(Canvas.LeftProperty);
                    var CheckboxTopPoint = cb.GetValue(Canvas.TopProperty);
                    KeyBoardLocation kb = new KeyBoardLocation
                    {
                        Name = cb.Name,
                        LeftPoint = Convert.ToDouble(CheckboxLeftPoint) + LeftRate,
                        TopPoint = Convert.ToDouble(CheckboxTopPoint) + TopRate,
                        RightPoint = Convert.ToDouble(CheckboxLeftPoint) + LeftRate + cb.Width,
                        BottomPoint = Convert.ToDouble(CheckboxTopPoint) + TopRate + cb.Height
                    };
                    new_kbl.Add(kb);
                }

            }
            return new_kbl;

        }

    }
}
