/*
 * Hovering a palette swatch copies its color into the red, green and blue combo boxes, and
 * Set_color reads those boxes and sends the color to whichever lighting target's radio button is
 * checked first in its chain. The shared flag txt_color_isKeyboardFocus stops text changes made by
 * a hover from applying the color. A box getting keyboard focus sets the flag and each hover
 * clears it, so only a selection change after focus, or a digit or Return key, triggers Set_color.
 * Per-key targets walk the CheckBoxes on canvas_kb, whose Content holds one or two hexadecimal key
 * codes, push colors through KB and then tint each key's border as a preview. Show_UI_Perkey
 * switches between static and effect panels, and the static path reloads stored per-key colors
 * into KB and the borders.
 */
using CC.other_Class;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CC
{
    /// <summary>
    /// Page_LED_Device.xaml 的互動邏輯
    /// </summary>
    public partial class Page_LED_Device : UserControl
    {
        #region 色盤區塊
        /// <summary>
        /// Hovering the blue swatch previews its color: the swatch's BorderBrush color is written
        /// as three decimal strings into the red, green and blue boxes. Clearing the flag first
        /// keeps the resulting selection change from applying the color. This handler reads its own
        /// named button, not sender.
        /// </summary>
        private void BTN_color_plate_bule_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            // The swatch color lives in the border, not the background, and the BorderBrush must
            // be a SolidColorBrush or the cast throws. Example: a border of (0, 128, 255) shows
            // "0", "128" and "255".
            txt_color_red.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_bule.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).R.ToString();
            txt_color_green.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_bule.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).G.ToString();
            txt_color_blue.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_bule.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).B.ToString();
        }
        /// <summary>
        /// Same preview as the blue swatch, reading BTN_color_plate_sky_blue's border color.
        /// </summary>
        private void BTN_color_plate_sky_blue_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            txt_color_red.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_sky_blue.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).R.ToString();
            txt_color_green.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_sky_blue.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).G.ToString();
            txt_color_blue.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_sky_blue.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).B.ToString();
        }
        /// <summary>
        /// Same preview, reading BTN_color_plate_green's border color.
        /// </summary>
        private void BTN_color_plate_green_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            txt_color_red.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_green.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).R.ToString();
            txt_color_green.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_green.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).G.ToString();
            txt_color_blue.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_green.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).B.ToString();
        }
        /// <summary>
        /// Same preview, reading BTN_color_plate_yellow's border color.
        /// </summary>
        private void BTN_color_plate_yellow_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            txt_color_red.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_yellow.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).R.ToString();
            txt_color_green.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_yellow.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).G.ToString();
            txt_color_blue.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_yellow.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).B.ToString();
        }
        /// <summary>
        /// Same preview, reading BTN_color_plate_orange's border color.
        /// </summary>
        private void BTN_color_plate_orange_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            txt_color_red.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_orange.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).R.ToString();
            txt_color_green.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_orange.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).G.ToString();
            txt_color_blue.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_orange.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).B.ToString();
        }
        /// <summary>
        /// Same preview, reading BTN_color_plate_white's border color.
        /// </summary>
        private void BTN_color_plate_white_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            txt_color_red.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_white.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).R.ToString();
            txt_color_green.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_white.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).G.ToString();
            txt_color_blue.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_white.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).B.ToString();
        }
        /// <summary>
        /// Same preview, reading BTN_color_plate_black's border color.
        /// </summary>
        private void BTN_color_plate_black_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            txt_color_red.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_black.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).R.ToString();
            txt_color_green.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_black.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).G.ToString();
            txt_color_blue.Text = ((System.Windows.Media.Color)((SolidColorBrush)BTN_color_plate_black.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).B.ToString();
        }
        /// <summary>
        /// Shared hover handler that works for any swatch because it reads from sender, which must
        /// be a Button with a SolidColorBrush border.
        /// </summary>
        private void BTN_color_plate_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            Button btn = (Button)sender;
            txt_color_red.Text = ((System.Windows.Media.Color)((SolidColorBrush)btn.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).R.ToString();
            txt_color_green.Text = ((System.Windows.Media.Color)((SolidColorBrush)btn.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).G.ToString();
            txt_color_blue.Text = ((System.Windows.Media.Color)((SolidColorBrush)btn.BorderBrush).GetValue(SolidColorBrush.ColorProperty)).B.ToString();
        }
        #endregion

        #region 色盤 組合框滑鼠改變
        /// <summary>
        /// Hover handlers also cause selection changes when they set Text, so the color is applied
        /// only while the flag shows a box has had keyboard focus since the last hover.
        /// </summary>
        private void txt_color_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(txt_color_isKeyboardFocus) Set_color();
        }
        #endregion

        #region 色盤 鍵盤輸入 必須組合框有焦點才偵測
        /// <summary>
        /// Applies the color on Return, or on a digit key D0 to D9 or NumPad0 to NumPad9.
        /// </summary>
        private void txt_color_EnterKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Return) Set_color();
        }

        #endregion

        #region 色盤 輸入焦點取得
        private void txt_color_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {//顏色區域可輸入用 當焦點顏色可輸入時再輸入
            // Stays true until the next swatch hover, so every selection change until then applies
            // at once.
            txt_color_isKeyboardFocus = true;
        }
        #endregion

        #region 設置顏色
        /// <summary>
        /// Only the first checked target in this else-if chain runs. Convert.ToByte turns a null
        /// SelectedValue into 0 and throws for text that is not a number or lies outside 0–255, and
        /// nothing here catches it.
        /// </summary>
        private void Set_color() //依選擇區域設置顏色
        {
            Byte R = Convert.ToByte(txt_color_red.SelectedValue);
            Byte G = Convert.ToByte(txt_color_green.SelectedValue);
            Byte B = Convert.ToByte(txt_color_blue.SelectedValue);

            if (RB_LEDMode_Perkey_static.IsChecked == true)                 //--靜態顏色設定--//
            {
                // The log lists the color and then each key code written, all in decimal. It is
                // written once, after every key has been handled.
                string log = "[Color] Red: " + R.ToString() + ", Green: " + G.ToString() + ", Blue: " + B.ToString() + "\n";
                // Every child of canvas_kb is cast to CheckBox, and only checked, visible keys are
                // recolored.
                foreach (CheckBox cb in canvas_kb.Children)
                {
                    if (cb.IsChecked == true && cb.Visibility == Visibility.Visible)
                    {
                        // Content holds one or two key codes as hex. Base-16 parsing to Int16
                        // reads four-digit values above 7fff as negative, but the shift and mask
                        // still split the bytes: "a5a9" gives high 0xa5 and low 0xa9, while "6f"
                        // gives high 0 and low 0x6f.
                        short keyCodes = Convert.ToInt16(cb.Content.ToString(), 16);
                        Byte keyCode_high = (Byte)(keyCodes >> 8);
                        Byte keyCode = (Byte)(keyCodes & 0xff);
                        // This branch uses the WithReg setter for every code, while
                        // PerkeyLoadStatic uses the plain setter and PerkeyFirstRunStaticColor
                        // uses OnlyReg.
                        KB.SetPerkeyStaticColorWithReg(keyCode, Color.FromRgb(R, G, B));
                        log += "Key " + keyCode.ToString() + ", ";
                        // A zero high byte means the CheckBox stands for one key code only.
                        if(keyCode_high > 0)
                        {
                            KB.SetPerkeyStaticColorWithReg(keyCode_high, Color.FromRgb(R, G, B));
                            log += "Key " + keyCode_high.ToString() + ", ";
                        }

                        // When PerKeyType is 1, the "a5a9" key also drives codes 0xa6 and 0xa8, so
                        // all four codes get the same color. The string comparison is exact and
                        // case-sensitive.
                        if (PerKeyType == 1 && cb.Content.Equals("a5a9"))
                        {
                            KB.SetPerkeyStaticColorWithReg(0xa6, Color.FromRgb(R, G, B));//左shift是多出來的key
                            KB.SetPerkeyStaticColorWithReg(0xa8, Color.FromRgb(R, G, B));
                            log += "Key " + 0xa6.ToString() + ", ";
                            log += "Key " + 0xa8.ToString() + ", ";
                        }
                        // "6f" also drives codes 0x4e and 0x4f, whatever PerKeyType is.
                        if (cb.Content.Equals("6f"))//右ctrl是多出來的key
                        {
                            KB.SetPerkeyStaticColorWithReg(0x4e, Color.FromRgb(R, G, B));
                            KB.SetPerkeyStaticColorWithReg(0x4f, Color.FromRgb(R, G, B));
                            log += "Key " + 0x4e.ToString() + ", ";
                            log += "Key " + 0x4f.ToString() + ", ";
                        }
                        // Black means unlit, so the border becomes fully transparent. Any other
                        // color is drawn at alpha 0xc8, which is 200 of 255.
                        if (R == 0x00 && G == 0x00 && B == 0x00)
                        {
                            cb.BorderBrush = new SolidColorBrush(Color.FromArgb(0x00, R, G, B));
                        }
                        else
                        {
                            cb.BorderBrush = new SolidColorBrush(Color.FromArgb(0xc8, R, G, B));
                        }
                    }
                }

                KB.WriteLog(log, "Perkey_Message");
                // SetSleepTimer follows the key writes here, as it does after the scan, random,
                // wave, snake and Fn writes below.
                SetSleepTimer();

            }
            else if (RB_LEDMode_Perkey_Effect.IsChecked == true)           //--動態顏色設定--//  
            {
                // The effect checks are separate ifs rather than else-ifs, so every effect radio
                // that is checked, and whose sub-option matches, gets its setter called.
                if (RB_PerKey_Effect_Breath.IsChecked == true)
                {
                    Perkey_SetBreathWithColor(R, G, B);
                }
                if (RB_PerKey_Effect_Scan.IsChecked == true)
                {
                    // Scan holds two colors. The picked color replaces only the one whose radio is
                    // checked, and the other is read back from KB so it is sent unchanged. If
                    // neither radio is checked, no color is sent, but SetSleepTimer still runs.
                    if (RB_Perkey_Scan_Color1.IsChecked.Equals(true))
                    {
                        KB.SetPerkeyScanColorMode(Color.FromRgb(R, G, B), KB.GetPerkeyScanColor2());
                    }
                    else if (RB_Perkey_Scan_Color2.IsChecked.Equals(true))
                    {
                        KB.SetPerkeyScanColorMode(KB.GetPerkeyScanColor1(), Color.FromRgb(R, G, B));
                    }

                    SetSleepTimer();
                }
                if (RB_PerKey_Effect_Blink.IsChecked == true)
                {
                    Perkey_SetBlinkWithColor(R, G, B);
                }
                if (RB_PerKey_Effect_Random.IsChecked == true)
                {
                    KB.SetPerkeyRandomColorMode(Color.FromRgb(R, G, B));
                    SetSleepTimer();
                }
                // Ripple and Reactive are both sub-modes of the ripple effect, and the sub-radio
                // decides which color setter runs.
                if (RB_PerKey_Effect_ripple.IsChecked == true)
                {
                    if (RB_Perkey_Ripple_Ripple.IsChecked == true)
                    {
                        Perkey_SetRippleColor(R, G, B);
                    }
                }
                if (RB_PerKey_Effect_ripple.IsChecked == true)
                {
                    if (RB_Perkey_Ripple_Reactive.IsChecked == true)
                    {
                        Perkey_SetReactiveColor(R, G, B);
                    }
                }
                if (RB_PerKey_Effect_wave.IsChecked == true)
                {
                    // Only the custom wave takes the picked color; other wave choices are left
                    // untouched here.
                    if (RB_Wave_Custom.IsChecked == true)
                    {
                        // GetWaveVector's result is offset by 8 to form the direction value, while
                        // the snake branch adds 4 to GetSnakeVector instead.
                        int waveDirection = GetWaveVector() + 8;
                        KB.SetPerkeyWaveColorMode(waveDirection, Color.FromRgb(R, G, B));
                        SetSleepTimer();
                    }
                }
                if (RB_PerKey_Effect_Snake.IsChecked.Equals(true))
                {
                    if (RB_Snake_Custom.IsChecked.Equals(true))
                    {
                        int snakeDirection = GetSnakeVector() + 4;
                        KB.SetPerkeySnakeColorMode(snakeDirection, Color.FromRgb(R, G, B));
                        SetSleepTimer();
                    }
                }
                if (RB_PerKey_Effect_Fn.IsChecked.Equals(true))
                {
                    KB.SetPerkeyFnColorMode(Color.FromRgb(R, G, B));
                    SetSleepTimer();
                }
            }
            else if (RB_LEDMode_KB_ALL.IsChecked == true)                   //--全鍵盤顏色設定--//
            {
                // Mode is set before SetMode, so the push sends mode 8 together with the new
                // all-keys color and status. UpdateAllKBUI then refreshes the preview.
                KB.Mode = 8;
                KB.SetRGBAllColor(Color.FromRgb(R, G, B));
                KB.SetRGB3ParStatusOn();
                KB.SetMode();
                UpdateAllKBUI();//同步畫面
            }
            else if (RB_LEDMode_KB_Partial.IsChecked == true)               //--分割鍵盤顏色設定--//
            {
                // Left and middle zones are chosen by their radios, and any other state falls
                // through to the right zone. Every zone sets Mode 1, and only the chosen zone's
                // color changes before SetMode sends it.
                if (RB_KB_Partial_left.IsChecked == true)
                {
                    KB.Mode = 1;
                    KB.SetRGBLeftColor(Color.FromRgb(R, G, B));
                }
                else if (RB_KB_Partial_Mid.IsChecked == true)
                {
                    KB.Mode = 1;
                    KB.SetRGBMidColor(Color.FromRgb(R, G, B));
                }
                else
                {
                    KB.Mode = 1;
                    KB.SetRGBRightColor(Color.FromRgb(R, G, B));
                }

                KB.SetRGB3ParStatusOn();
                KB.SetMode();
                UpdatePartialKBUI();//同步畫面
            }
            else if (RB_LEDMode_LOGO.IsChecked == true)                    //--logo顏色設定--//
            {
                // Logo and light bar change only their own color and leave KB.Mode as it is before
                // SetMode. The preview shape is filled with the opaque color.
                KB.SetRGBLogoColor(Color.FromRgb(R, G, B));
                KB.SetMode();
                ShowLogoColor.Fill = new SolidColorBrush(Color.FromRgb(R, G, B));
            }
            else if (RB_LEDMode_LightBar.IsChecked == true)              //--燈條顏色設定--//
            {
                KB.SetRGBLightBarColor(Color.FromRgb(R, G, B));
                KB.SetMode();
                ShowLightBar.Fill = new SolidColorBrush(Color.FromRgb(R, G, B));
            }
            else if (RB_LEDMode_White.IsChecked == true && KBType.Equals(6))     //--白光鍵盤--//
            {
                // Reached only when KBType equals 6, and the color is then sent exactly as in the
                // whole-keyboard branch.
                KB.Mode = 8;
                KB.SetRGBAllColor(Color.FromRgb(R, G, B));
                KB.SetRGB3ParStatusOn();
                KB.SetMode();
                UpdateAllKBUI();//同步畫面
            }
            else if (RB_LEDMode_LightBarX170.IsChecked == true)
            {
                // Each effect radio maps to an effect code that is passed with the color to
                // Update_LightBar_UI. If none is checked, no code is sent, yet the preview below
                // is still filled.
                if (RB_x170_Effect_Static.IsChecked.Equals(true))
                {
                    Update_LightBar_UI(0xb0, R, G, B);
                }
                else if (RB_x170_Effect_Breath.IsChecked.Equals(true))
                {
                    Update_LightBar_UI(0xb2, R, G, B);
                }
                else if (RB_x170_Effect_Blink.IsChecked.Equals(true))
                {
                    Update_LightBar_UI(0xb3, R, G, B);
                }
                else if (RB_x170_Effect_Meteor.IsChecked.Equals(true))
                {
                    Update_LightBar_UI(0xB5, R, G, B);
                }

                Show_LightBar_x170.Fill = new SolidColorBrush(Color.FromRgb(R, G, B));
            }

        }
        #endregion

        #region 背景模式顯示
        /// <summary>
        /// Page 1 shows static per-key editing, page 2 shows effect editing, and any other value
        /// hides all the per-key panels.
        /// </summary>
        private void  Show_UI_Perkey(int page)
        {
            if(page == 1)
            {
                //static
                Show_Color_KBLayout_UI(true, true);
                grid_LED_Speed.Visibility = Visibility.Hidden;
                Canvas_Perkey_Effect.Visibility = Visibility.Hidden;
                //restore
                KB.StaticStatus = 1;
                RB_LEDMode_Perkey_static.IsChecked = true;
                grid_perkey_static.Visibility = Visibility.Visible;
                //load memory to UI
                KB.PerkeyClearColor();
                // PerkeyClearColor runs first. PerkeyLoadStatic then rewrites each visible key
                // from KB's stored colors and sends the status and sleep timer again.
                PerkeyLoadStatic();
            }
            else if(page == 2)
            {
                //dynamic
                grid_LED_Speed.Visibility = Visibility.Visible;
                Canvas_Perkey_Effect.Visibility = Visibility.Visible;
                //restore
                grid_perkey_static.Visibility = Visibility.Hidden;
                // Next, the effect panel is filled from the current KB.Mode.
                RB_LEDMode_Perkey_Effect.IsChecked = true;
                //load memory to UI
                Load_PerKey_Effet(KB.Mode);
            }
            else
            {
                // Passing false for both values hides the color and layout UI on pages that are
                // not per-key.
                Show_Color_KBLayout_UI(false ,false);
                grid_LED_Speed.Visibility = Visibility.Hidden;
                Canvas_Perkey_Effect.Visibility = Visibility.Hidden;
                grid_perkey_static.Visibility = Visibility.Hidden;
            }
            
        }
        /// <summary>
        /// Copies stored per-key colors back into KB for every visible key and tints the borders to
        /// match.
        /// </summary>
        private void PerkeyLoadStatic()
        {
            Color c;

            foreach (CheckBox cb in canvas_kb.Children)
            {
                // A key that fails, for example with Content that is not hex, is skipped silently
                // and the loop goes on.
                try
                {
                    // Only Hidden keys are skipped; Collapsed ones are still processed.
                    if (cb.Visibility == Visibility.Hidden) continue;

                    short keyCodes = Convert.ToInt16(cb.Content.ToString(), 16);
                    Byte keyCode_high = (Byte)(keyCodes >> 8);
                    Byte keyCode = (Byte)(keyCodes & 0xff);

                    // The low byte encodes position: its top three bits give the row and its low
                    // five bits give the column. Example: 0x6f (0110 1111) gives row 3, column 15,
                    // and 0xa9 gives row 5, column 9.
                    int row = (keyCode >> 5) & 0x07;
                    int column = keyCode & 0x1f;

                    // The color is looked up from the low byte's position alone. The high-byte
                    // code and the extra Shift and Ctrl codes are given that same color.
                    c = KB.GetPerkeyStaticColor(row, column);

                    if (cb.Content.Equals("a5a9") && PerKeyType == 1)//左Shift
                    {
                        KB.SetPerkeyStaticColor(0xa6, c);
                        KB.SetPerkeyStaticColor(0xa8, c);
                    }
                    if (cb.Content.Equals("6f"))//右Ctrl
                    {
                        KB.SetPerkeyStaticColor(0x4e, c);
                        KB.SetPerkeyStaticColor(0x4f, c);
                    }

                    KB.SetPerkeyStaticColor(keyCode, c);
                    if (keyCode_high > 0)
                    {
                        KB.SetPerkeyStaticColor(keyCode_high, c);
                    }
                    
                    // Same border rule as in Set_color: stored black becomes transparent, and any
                    // other color is drawn at alpha 0xc8.
                    if (c.Equals(System.Windows.Media.Color.FromRgb(0, 0, 0)))
                    {
                        cb.BorderBrush = new SolidColorBrush(Color.FromArgb(0x00, 0, 0, 0));
                    }
                    else
                    {
                        cb.BorderBrush = new SolidColorBrush(Color.FromArgb(0xc8, c.R, c.G, c.B));
                    }

                }
                catch
                {

                }

            }
            //set
            KB.SetStatus();
            // After the status is sent, the sleep timer is started again with KB.SleepTimer when
            // its trigger is 1, and turned off for any other value.
            if (KB.SleepTimerTrigger.Equals(1))    //SleepTimer On
            {
                KB.SetSleepTimerTrigger(KB.SleepTimer);
            }
            else
            {
                KB.SetSleepTimerTriggerOff();//SleepTimer Off
            }
        }

        /// <summary>
        /// Gives every visible key the same color through the OnlyReg setter, and leaves the
        /// borders, the log and the status call untouched.
        /// </summary>
        private void PerkeyFirstRunStaticColor(Color color)
        {
            // The static status is written as 1 before any key, so it is set even if every key
            // then fails.
            other_Class.InsydeAcpiProt.WriteAcpiStaticStatus(1);

            foreach (CheckBox cb in canvas_kb.Children)
            {
                try
                {
                    if (cb.Visibility == Visibility.Hidden) continue;
                    short keyCodes = Convert.ToInt16(cb.Content.ToString(), 16);
                    Byte keyCode_high = (Byte)(keyCodes >> 8);
                    Byte keyCode = (Byte)(keyCodes & 0xff);

                    // Uses the same extra codes as Set_color and PerkeyLoadStatic, so keys with
                    // several codes stay one color.
                    if (cb.Content.Equals("a5a9") && PerKeyType == 1)//左Shift
                    {
                        KB.SetPerkeyStaticColorOnlyReg(0xa6, color);
                        KB.SetPerkeyStaticColorOnlyReg(0xa8, color);
                    }
                    if (cb.Content.Equals("6f"))//右Ctrl
                    {
                        KB.SetPerkeyStaticColorOnlyReg(0x4e, color);
                        KB.SetPerkeyStaticColorOnlyReg(0x4f, color);
                    }
                    KB.SetPerkeyStaticColorOnlyReg(keyCode, color);
                    if (keyCode_high > 0)
                    {
                        KB.SetPerkeyStaticColorOnlyReg(keyCode_high, color);
                    }


                }
                catch
                {

                }

            }
            
        }

        /// <summary>
        /// Resets every key, checked or not: each is unchecked and its border made transparent, and
        /// the three color boxes are emptied. KB then restores the default static colors and the
        /// restore is logged.
        /// </summary>
        private void BTN_Restore_PerKey_static_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach (CheckBox cb in canvas_kb.Children)
            {
                cb.IsChecked = false;
                txt_color_red.Text = "";
                txt_color_green.Text = "";
                txt_color_blue.Text = "";
                cb.BorderBrush = new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00));
            }
            KB.PerkeyStaticDefault();
            KB.WriteLog("Static Restore", "Perkey_Message");
            
        }
        #endregion
    }
}
