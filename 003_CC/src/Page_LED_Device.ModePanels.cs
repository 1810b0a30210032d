/*
 * Localizes the page's captions and switches which lighting panel is shown for the chosen LED
 * mode, keeping the red, green and blue text boxes in step with the color that mode edits. Mode
 * click handlers call a Show_UI_ method to swap panels, then call UpdateRGBText, which picks its
 * color source from whichever mode and effect buttons are checked, reading KB getters or X170LB
 * fields. InitRgbStackPanel maps the current KB.Mode back onto the mode buttons: 8 selects the
 * whole keyboard, 1 selects partial, and any other value selects an effect. Mouse-move handlers on
 * the picker images and swatches write the hovered color into the boxes, and the matching click
 * handlers then call Set_color.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CC
{
    public partial class Page_LED_Device : UserControl
    {
        /// <summary>
        /// Fills captions, tooltips and text blocks from Global.MultiLang.Translation keys. Many
        /// controls copy another control's already translated Content or ToolTip instead of looking
        /// the key up again, so the order of assignments matters. For example, RB_LEDMode_KB_Effect
        /// copies RB_LEDMode_Perkey_Effect. If that pair were swapped, the copy would take the old
        /// caption.
        /// </summary>
        private void LoadMultiLang()
        {
            T_LedMode.Text = Global.MultiLang.Translation("_LEDMode");
            RB_LEDMode_Perkey_static.Content = Global.MultiLang.Translation("_Keyboard");
            RB_LEDMode_Perkey_Effect.Content = Global.MultiLang.Translation("_KeyboardEffect");
            RB_LEDMode_KB_ALL.Content = Global.MultiLang.Translation("_KeyboardAll");
            RB_LEDMode_KB_Partial.Content = Global.MultiLang.Translation("_KeyboardPartial");
            RB_LEDMode_KB_Effect.Content = RB_LEDMode_Perkey_Effect.Content;
            RB_LEDMode_White.Content = RB_LEDMode_Perkey_static.Content;
            RB_LEDMode_LOGO.Content = Global.MultiLang.Translation("_LOGOLed");
            RB_LEDMode_LightBar.Content = Global.MultiLang.Translation("_LightBar");
            RB_LEDMode_LightBarX170.Content = Global.MultiLang.Translation("_LightBar");

            label_kb_LedSpeed.Content = Global.MultiLang.Translation("_LEDSpeed");
            label_kb_brightness.Content = Global.MultiLang.Translation("_Brightness");

            // The unit letters for hours, minutes and seconds go into each box's Tag, and their
            // Text is left as it is.
            SleepTimerHourCustom.Tag = Global.MultiLang.Translation("_H");
            SleepTimerMinCustom.Tag = Global.MultiLang.Translation("_M");
            SleepTimerSecCustom.Tag = Global.MultiLang.Translation("_S");
            label_kb_sleep_timer.Content = Global.MultiLang.Translation("_KeyboardSleepTimer");
            RB_KBSleepTimer_OFF.Content = Global.MultiLang.Translation("_DISABLE");
            RB_KBSleepTimer_ON.Content = Global.MultiLang.Translation("_Enable");

            T_Blue.Text = Global.MultiLang.Translation("_Blue") + ":";
            T_Green.Text = Global.MultiLang.Translation("_Green") + ":";
            T_Read.Text = Global.MultiLang.Translation("_Red") + ":";

            BTN_Restore_PerKey_static.Content = Global.MultiLang.Translation("_Restore");


            RB_PerKey_Effect_wave.ToolTip = Global.MultiLang.Translation("_WaveMode");
            RB_PerKey_Effect_Breath.ToolTip = Global.MultiLang.Translation("_BreatheMode");
            RB_PerKey_Effect_Scan.ToolTip = Global.MultiLang.Translation("_ScanMode");
            RB_PerKey_Effect_Blink.ToolTip = Global.MultiLang.Translation("_BlinkMode");
            RB_PerKey_Effect_Random.ToolTip = Global.MultiLang.Translation("_RandomMode");
            RB_PerKey_Effect_ripple.ToolTip = Global.MultiLang.Translation("_RippleMode");
            RB_PerKey_Effect_Snake.ToolTip = Global.MultiLang.Translation("_SnakeMode");


            // These text blocks read the tooltips set just above, so they must stay after those
            // assignments. ToolTip.ToString() throws a NullReferenceException if a tooltip is
            // still null.
            textBlock_WSS.Text = RB_PerKey_Effect_wave.ToolTip.ToString();
            textBlock_WSS1.Text = RB_PerKey_Effect_Scan.ToolTip.ToString();
            textBlock_WSS3.Text = RB_PerKey_Effect_Random.ToolTip.ToString();
            textBlock_WSS2.Text = RB_PerKey_Effect_Snake.ToolTip.ToString();

            // The Random and Custom captions are translated once here and then reused by the Scan,
            // Blink, Random, Ripple, Wave and Snake groups below.
            RB_Perkey_Breath_random.Content = Global.MultiLang.Translation("_Random");
            RB_Perkey_Breath_custom.Content = Global.MultiLang.Translation("_Custom");
            RB_Perkey_Scan_Random.Content = RB_Perkey_Breath_random.Content;
            RB_Perkey_Scan_Custom.Content = RB_Perkey_Breath_custom.Content;
            // The two scan color captions are fixed literals, so they read the same in every
            // language.
            RB_Perkey_Scan_Color1.Content = "Color1";
            RB_Perkey_Scan_Color2.Content = "Color2";
            RB_Perkey_Blink_random.Content = RB_Perkey_Breath_random.Content;
            RB_Perkey_Blink_custom.Content = RB_Perkey_Breath_custom.Content;

            RB_Perkey_Random_random.Content = RB_Perkey_Breath_random.Content;
            RB_Perkey_Random_custom.Content = RB_Perkey_Breath_custom.Content;

            RB_Perkey_Ripple_random.Content = RB_Perkey_Breath_random.Content;
            RB_Perkey_Ripple_custom.Content = RB_Perkey_Breath_custom.Content;
            RB_Perkey_Ripple_Ripple.Content = Global.MultiLang.Translation("_Ripple");
            RB_Perkey_Ripple_Reactive.Content = Global.MultiLang.Translation("_Reactive");

            RB_Wave_Default.Content = Global.MultiLang.Translation("_Default");
            RB_Wave_Custom.Content = RB_Perkey_Breath_custom.Content;

            RB_Snake_Random.Content = RB_Perkey_Breath_random.Content;
            RB_Snake_Custom.Content = RB_Perkey_Breath_custom.Content;




            // InitKeyboardEffect later copies these tooltips into T_KB_Effect_mode with
            // ToString(). LoadMultiLang therefore has to run before any effect is initialized, or
            // that call meets a null tooltip and throws.
            RB_KB_Effect_wave.ToolTip = Global.MultiLang.Translation("_WaveMode");
            RB_KB_Effect_Breath.ToolTip = Global.MultiLang.Translation("_BreatheMode");
            RB_KB_Effect_cycle.ToolTip = Global.MultiLang.Translation("_CycleMode");
            RB_KB_Effect_random.ToolTip = Global.MultiLang.Translation("_RandomMode");
            RB_KB_Effect_Flash.ToolTip = Global.MultiLang.Translation("_FlashMode");

            RB_KB_Effect_Dance.ToolTip = Global.MultiLang.Translation("_DanceMode");
            RB_KB_Effect_Tempo.ToolTip = Global.MultiLang.Translation("_TempoMode");



            RB_KB_Partial_left.Content = Global.MultiLang.Translation("_Left");
            RB_KB_Partial_Mid.Content = Global.MultiLang.Translation("_Mid");
            RB_KB_Partial_right.Content = Global.MultiLang.Translation("_Right");

            ChkKBSelectBootEffect.Content = Global.MultiLang.Translation("_SelectBootEffect");

            // The x170 tooltips also supply the effect names in the T_Effect_name_ text blocks
            // just below. Breath, Blink and Meteor get no text block here.
            RB_x170_Effect_Static.ToolTip = Global.MultiLang.Translation("_Static");
            RB_x170_Effect_Breath.ToolTip = Global.MultiLang.Translation("_BreatheMode");
            RB_x170_Effect_Blink.ToolTip = Global.MultiLang.Translation("_BlinkMode");
            RB_x170_Effect_ColorCycle.ToolTip = Global.MultiLang.Translation("_CycleMode");
            RB_x170_Effect_Meteor.ToolTip = Global.MultiLang.Translation("_Meteor");
            RB_x170_Effect_wave.ToolTip = Global.MultiLang.Translation("_WaveMode");
            RB_x170_Effect_ripple.ToolTip = Global.MultiLang.Translation("_RippleMode");
            RB_x170_Effect_Random.ToolTip = Global.MultiLang.Translation("_RandomMode");
            T_Effect_name_Static.Text = RB_x170_Effect_Static.ToolTip.ToString();
            T_Effect_name_ColorCycle.Text = RB_x170_Effect_ColorCycle.ToolTip.ToString();
            T_Effect_name_Wave.Text = RB_x170_Effect_wave.ToolTip.ToString();
            T_Effect_name_Ripple.Text = RB_x170_Effect_ripple.ToolTip.ToString();
            T_Effect_name_Random.Text = RB_x170_Effect_Random.ToolTip.ToString();


            // Unlike the per-key groups, each X170 Random and Custom caption is looked up on its
            // own instead of being copied.
            RB_X170_Breath_random.Content = Global.MultiLang.Translation("_Random");
            RB_X170_Breath_custom.Content = Global.MultiLang.Translation("_Custom");
            RB_X170_Blink_random.Content = Global.MultiLang.Translation("_Random");
            RB_X170_Blink_custom.Content = Global.MultiLang.Translation("_Custom");
            RB_X170_Meteor_random.Content = Global.MultiLang.Translation("_Random");
            RB_X170_Meteor_custom.Content = Global.MultiLang.Translation("_Custom");

        }



        /// <summary>
        /// Shows the per-key layout in variant 1 and reloads the boxes from the checked key,
        /// because UpdateRGBText sees this button as already checked. It then sets KB.StaticStatus
        /// to 1 and calls EnableLightBar. The boot effect checkbox is only ever enabled here, when
        /// KB reports support. Without support, it keeps whatever state it already had.
        /// </summary>
        private void RB_LEDMode_Perkey_static_Click(object sender, RoutedEventArgs e)
        {
            Show_UI_Perkey(1);
            UpdateRGBText();

            KB.StaticStatus = 1;
            EnableLightBar();

            if (KB.SupportOverrideBootEffect() == true)
            {
                ChkKBSelectBootEffect.IsEnabled = true;
            }
        }

        /// <summary>
        /// Unchecks every key in canvas_kb before switching to the effect view, so no static key
        /// selection carries into it. The foreach casts each child to CheckBox, so canvas_kb must
        /// hold only CheckBox children or it throws InvalidCastException.
        /// </summary>
        private void RB_LEDMode_Perkey_Effect_Click(object sender, RoutedEventArgs e)
        {
            foreach (CheckBox cb in canvas_kb.Children)
            {
                cb.IsChecked = false;
            }

            Show_UI_Perkey(2);
            UpdateRGBText();

            DisableLightBar();

            if (KB.SupportOverrideBootEffect() == true)
            {
                ChkKBSelectBootEffect.IsEnabled = true;
            }
        }

        /// <summary>
        /// By the time Click runs, WPF has already checked this radio button, so UpdateRGBText
        /// loads the boxes from KB.GetRGBAllColor. The boxes are refreshed before Set_color is
        /// called.
        /// </summary>
        private void RB_LEDMode_KB_ALL_Click(object sender, RoutedEventArgs e)
        {
            Show_UI_KB_ALL(true);
            UpdateRGBText();
            Set_color();

            EnableLightBar();
        }

        /// <summary>
        /// UpdateRGBText loads the color of whichever zone button (left, mid or right) is checked.
        /// If none is checked, the boxes keep their previous values when Set_color is called.
        /// </summary>
        private void RB_LEDMode_KB_Partial_Click(object sender, RoutedEventArgs e)
        {
            Show_UI_KB_Partial(true);
            UpdateRGBText();
            Set_color();

            EnableLightBar();
        }

        /// <summary>
        /// The boxes are not refreshed here because UpdateRGBText has no branch for
        /// RB_LEDMode_KB_Effect. InitKeyboardEffect can rewrite KB.Mode to 4 when the current mode
        /// is not an effect.
        /// </summary>
        private void RB_LEDMode_KB_Effect_Click(object sender, RoutedEventArgs e)
        {
            Show_UI_KB_Effect(true);

            InitKeyboardEffect();

            DisableLightBar();
        }

        /// <summary>
        /// Paints each zone button with its stored color, so the buttons themselves act as swatches
        /// for the three zones.
        /// </summary>
        private void UpdatePartialKBUI()
        {

            RB_KB_Partial_left.Background = new SolidColorBrush(KB.GetRGBLeftColor());
            RB_KB_Partial_Mid.Background = new SolidColorBrush(KB.GetRGBMidColor());
            RB_KB_Partial_right.Background = new SolidColorBrush(KB.GetRGBRightColor());
        }

        private void UpdateAllKBUI()
        {
            grid_KB_ALL.Background = new SolidColorBrush(KB.GetRGBAllColor());
        }
        /// <summary>
        /// Rebuilds the zone view from KB.Mode. For example, a mode of 8 shows the whole-keyboard
        /// grid and fills it with GetRGBAllColor. A mode of 1 shows the partial grid and paints the
        /// zone buttons. A mode of 3 shows the effect canvas with the cycle button checked. Each
        /// branch sets all three mode buttons before calling UpdateRGBText, because that method
        /// chooses its color source from them. Only the effect branch touches the light bar.
        /// </summary>
        private void InitRgbStackPanel()
        {
            if (KB.Mode == 8)
            {
                // Show_UI_KB_ALL(true) hides the partial panel again anyway. This first call only
                // hides it and never re-enables anything.
                Show_UI_KB_Partial(false);
                Show_UI_KB_ALL(true);

                RB_LEDMode_KB_Partial.IsChecked = false;
                RB_LEDMode_KB_Effect.IsChecked = false;
                RB_LEDMode_KB_ALL.IsChecked = true;

                UpdateRGBText();
                UpdateAllKBUI();

            }
            else if (KB.Mode == 1)
            {
                Show_UI_KB_Partial(true);


                RB_LEDMode_KB_ALL.IsChecked = false;
                RB_LEDMode_KB_Effect.IsChecked = false;
                RB_LEDMode_KB_Partial.IsChecked = true;

                UpdateRGBText();

                UpdatePartialKBUI();
            }
            else
            {
                Show_UI_KB_Effect(true);

                RB_LEDMode_KB_ALL.IsChecked = false;
                RB_LEDMode_KB_Partial.IsChecked = false;
                RB_LEDMode_KB_Effect.IsChecked = true;

                InitKeyboardEffect();

                DisableLightBar();
            }
        }


        /// <summary>
        /// When showing, the color grid is enabled only if KB.Status is not 0, and the partial and
        /// effect panels are hidden. The false branch only hides and calls nothing else, so the
        /// Show_UI_ methods can call each other without looping. Visibility.Hidden keeps the
        /// panel's layout space, unlike Collapsed.
        /// </summary>
        private void Show_UI_KB_ALL(bool show)
        {
            if (show == true)
            {
                grid_KB_ALL.Visibility = Visibility.Visible;
                if (KB.Status.Equals(0)) grid_color.IsEnabled = false;
                else grid_color.IsEnabled = true;
                Show_UI_KB_Partial(false);
                Show_UI_KB_Effect(false);
            }
            else
            {
                grid_KB_ALL.Visibility = Visibility.Hidden;

            }

        }

        /// <summary>
        /// Showing the partial panel disables both IsEnabled and hit testing on canvas_KB_layout,
        /// so keys on the layout cannot be clicked while zones are edited. Hiding the panel does
        /// not turn either one back on.
        /// </summary>
        private void Show_UI_KB_Partial(bool show)
        {
            if (show == true)
            {
                grid_KB_Partial.Visibility = Visibility.Visible;

                canvas_KB_layout.IsEnabled = false;
                canvas_KB_layout.IsHitTestVisible = false;

                if (KB.Status.Equals(0)) grid_color.IsEnabled = false;
                else grid_color.IsEnabled = true;
                Show_UI_KB_ALL(false);
                Show_UI_KB_Effect(false);
            }
            else
            {
                grid_KB_Partial.Visibility = Visibility.Hidden;

            }

        }

        /// <summary>
        /// The effect view always disables the color grid, whatever KB.Status is, because these
        /// effects take no color from the boxes. The key layout is also made inert, just as in the
        /// partial view.
        /// </summary>
        private void Show_UI_KB_Effect(bool show)
        {
            if (show == true)
            {
                canvas_KB_layout.IsEnabled = false;
                canvas_KB_layout.IsHitTestVisible = false;
                grid_color.IsEnabled = false;
                Canvas_KB_Effect.Visibility = Visibility.Visible;
                Show_UI_KB_ALL(false);
                Show_UI_KB_Partial(false);
            }
            else
            {
                Canvas_KB_Effect.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Clears all seven keyboard effect buttons, so InitKeyboardEffect leaves exactly one
        /// checked even if they do not share a group.
        /// </summary>
        private void DisableAllKBEffectChecked()
        {
            RB_KB_Effect_random.IsChecked = false;
            RB_KB_Effect_Breath.IsChecked = false;
            RB_KB_Effect_cycle.IsChecked = false;
            RB_KB_Effect_wave.IsChecked = false;
            RB_KB_Effect_Dance.IsChecked = false;
            RB_KB_Effect_Tempo.IsChecked = false;
            RB_KB_Effect_Flash.IsChecked = false;
        }

        /// <summary>
        /// Checks the button that matches KB.Mode and shows its translated name in
        /// T_KB_Effect_mode. Modes 0 and 2 to 7 each have a case, but 1 and 8, the partial and
        /// whole modes, do not. For example, if KB.Mode is still 8 when the effect button is
        /// clicked, the default branch applies wave (mode 4) to KB and checks the wave button.
        /// </summary>
        private void InitKeyboardEffect()
        {
            DisableAllKBEffectChecked();

            switch (KB.Mode)
            {
                case 0:
                    RB_KB_Effect_random.IsChecked = true;
                    T_KB_Effect_mode.Text = RB_KB_Effect_random.ToolTip.ToString();
                    break;

                case 2:
                    RB_KB_Effect_Breath.IsChecked = true;
                    T_KB_Effect_mode.Text = RB_KB_Effect_Breath.ToolTip.ToString();
                    break;

                case 3:
                    RB_KB_Effect_cycle.IsChecked = true;
                    T_KB_Effect_mode.Text = RB_KB_Effect_cycle.ToolTip.ToString();
                    break;

                case 4:
                    RB_KB_Effect_wave.IsChecked = true;
                    T_KB_Effect_mode.Text = RB_KB_Effect_wave.ToolTip.ToString();
                    break;
                case 5:
                    RB_KB_Effect_Dance.IsChecked = true;
                    T_KB_Effect_mode.Text = RB_KB_Effect_Dance.ToolTip.ToString();
                    break;
                case 6:
                    RB_KB_Effect_Tempo.IsChecked = true;
                    T_KB_Effect_mode.Text = RB_KB_Effect_Tempo.ToolTip.ToString();
                    break;

                case 7:
                    RB_KB_Effect_Flash.IsChecked = true;
                    T_KB_Effect_mode.Text = RB_KB_Effect_Flash.ToolTip.ToString();
                    break;

                default:
                    // KB.Mode is already 4 when SetRGB3ParStatusOn and SetMode are called, so the
                    // default case hands the wave mode back to KB as well as to the buttons.
                    KB.Mode = 4;
                    KB.SetRGB3ParStatusOn();
                    KB.SetMode();
                    RB_KB_Effect_wave.IsChecked = true;
                    T_KB_Effect_mode.Text = RB_KB_Effect_wave.ToolTip.ToString();
                    break;
            }
        }

        /// <summary>
        /// Chooses one color source by testing the mode buttons in a fixed order and writes it into
        /// the three boxes. Under per-key effects, a color is loaded only when that effect's custom
        /// option is checked (Fn has no such option). With Random or Default selected, the boxes
        /// keep their old values. The keyboard effect mode has no branch here.
        /// </summary>
        private void UpdateRGBText()
        {
            if (RB_LEDMode_KB_ALL.IsChecked == true)
            {
                SetRGBText(
                    KB.GetRGBAllColor().R.ToString(),
                    KB.GetRGBAllColor().G.ToString(),
                    KB.GetRGBAllColor().B.ToString());

            }
            else if (RB_LEDMode_KB_Partial.IsChecked == true)
            {
                if (RB_KB_Partial_left.IsChecked == true)
                {
                    SetRGBText(
                        KB.GetRGBLeftColor().R.ToString(),
                        KB.GetRGBLeftColor().G.ToString(),
                        KB.GetRGBLeftColor().B.ToString());
                }

                else if (RB_KB_Partial_Mid.IsChecked == true)
                {
                    SetRGBText(
                        KB.GetRGBMidColor().R.ToString(),
                        KB.GetRGBMidColor().G.ToString(),
                        KB.GetRGBMidColor().B.ToString());
                }

                else if (RB_KB_Partial_right.IsChecked == true)
                {
                    SetRGBText(
                        KB.GetRGBRightColor().R.ToString(),
                        KB.GetRGBRightColor().G.ToString(),
                        KB.GetRGBRightColor().B.ToString());
                }
            }
            else if (RB_LEDMode_Perkey_Effect.IsChecked == true)
            {
                if (RB_PerKey_Effect_Breath.IsChecked == true)
                {
                    if (RB_Perkey_Breath_custom.IsChecked == true)
                    {
                        SetRGBText(
                            KB.GetPerkeyBreathColor().R.ToString(),
                            KB.GetPerkeyBreathColor().G.ToString(),
                            KB.GetPerkeyBreathColor().B.ToString());
                    }
                }
                else if (RB_PerKey_Effect_Scan.IsChecked == true)
                {
                    if (RB_Perkey_Scan_Custom.IsChecked == true)
                    {
                        // Color2 is used only when its button is checked. Otherwise Color1 is
                        // shown, including when neither color button is checked.
                        if (RB_Perkey_Scan_Color2.IsChecked.Equals(true))
                        {
                            SetRGBText(
                                KB.GetPerkeyScanColor2().R.ToString(),
                                KB.GetPerkeyScanColor2().G.ToString(),
                                KB.GetPerkeyScanColor2().B.ToString());
                        }
                        else
                        {
                            SetRGBText(
                                KB.GetPerkeyScanColor1().R.ToString(),
                                KB.GetPerkeyScanColor1().G.ToString(),
                                KB.GetPerkeyScanColor1().B.ToString());
                        }
                    }
                }
                else if (RB_PerKey_Effect_Blink.IsChecked == true)
                {
                    if (RB_Perkey_Blink_custom.IsChecked == true)
                    {
                        SetRGBText(
                            KB.GetPerkeyBlinkColor().R.ToString(),
                            KB.GetPerkeyBlinkColor().G.ToString(),
                            KB.GetPerkeyBlinkColor().B.ToString());
                    }
                }
                else if (RB_PerKey_Effect_Random.IsChecked == true)
                {
                    if (RB_Perkey_Random_custom.IsChecked == true)
                    {
                        SetRGBText(
                            KB.GetPerkeyRandomColor().R.ToString(),
                            KB.GetPerkeyRandomColor().G.ToString(),
                            KB.GetPerkeyRandomColor().B.ToString());
                    }
                }
                else if (RB_PerKey_Effect_ripple.IsChecked == true)
                {
                    if (RB_Perkey_Ripple_custom.IsChecked == true)
                    {
                        SetRGBText(
                            KB.GetPerkeyRippleColor().R.ToString(),
                            KB.GetPerkeyRippleColor().G.ToString(),
                            KB.GetPerkeyRippleColor().B.ToString());
                    }
                }
                else if (RB_PerKey_Effect_wave.IsChecked == true)
                {
                    if (RB_Wave_Custom.IsChecked == true)
                    {
                        SetRGBText(
                            KB.GetPerkeyWaveColor().R.ToString(),
                            KB.GetPerkeyWaveColor().G.ToString(),
                            KB.GetPerkeyWaveColor().B.ToString());
                    }
                }
                else if (RB_PerKey_Effect_Snake.IsChecked == true)
                {
                    if (RB_Snake_Custom.IsChecked == true)
                    {
                        SetRGBText(
                            KB.GetPerkeySnakeColor().R.ToString(),
                            KB.GetPerkeySnakeColor().G.ToString(),
                            KB.GetPerkeySnakeColor().B.ToString());
                    }
                }
                else if (RB_PerKey_Effect_Fn.IsChecked == true)
                {
                    // The inner test repeats the outer one, so Fn always loads GetPerkeyFnColor,
                    // with no random or custom choice.
                    if (RB_PerKey_Effect_Fn.IsChecked == true)
                    {
                        SetRGBText(
                            KB.GetPerkeyFnColor().R.ToString(),
                            KB.GetPerkeyFnColor().G.ToString(),
                            KB.GetPerkeyFnColor().B.ToString());
                    }
                }
            }
            else if (RB_LEDMode_LOGO.IsChecked == true)
            {
                SetRGBText(
                     KB.GetRGBLogoColor().R.ToString(),
                    KB.GetRGBLogoColor().G.ToString(),
                    KB.GetRGBLogoColor().B.ToString());
            }
            else if (RB_LEDMode_LightBar.IsChecked == true)
            {
                SetRGBText(
                    KB.GetRGBLightBarColor().R.ToString(),
                    KB.GetRGBLightBarColor().G.ToString(),
                    KB.GetRGBLightBarColor().B.ToString());
            }
            else if (RB_LEDMode_Perkey_static.IsChecked == true)
            {
                // The boxes are emptied first, so if no visible key is checked they stay blank
                // instead of showing the previous mode's color.
                txt_color_red.Text = "";
                txt_color_green.Text = "";
                txt_color_blue.Text = "";

                // Each checked, visible key overwrites the boxes with its BorderBrush color, so
                // with several checked the last one in canvas_kb child order wins. Every checked
                // key needs a non-null BorderBrush, or the read throws.
                foreach (CheckBox CB in canvas_kb.Children)
                {
                    if (CB.IsChecked == true && (CB.Visibility == System.Windows.Visibility.Visible))
                    {
                        txt_color_red.Text = (CB.BorderBrush.GetValue(SolidColorBrush.ColorProperty) as System.Windows.Media.Color?).Value.R.ToString();
                        txt_color_green.Text = (CB.BorderBrush.GetValue(SolidColorBrush.ColorProperty) as System.Windows.Media.Color?).Value.G.ToString();
                        txt_color_blue.Text = (CB.BorderBrush.GetValue(SolidColorBrush.ColorProperty) as System.Windows.Media.Color?).Value.B.ToString();
                    }
                }
            }
            else if (RB_LEDMode_LightBarX170.IsChecked == true)
            {
                // Only Static, Breath, Blink and Meteor have stored X170LB colors here.
                // ColorCycle, Wave, Ripple and Random leave the boxes as they were.
                if (RB_x170_Effect_Static.IsChecked == true)
                    SetRGBText(
                        X170LB.Static_R.ToString(),
                        X170LB.Static_G.ToString(),
                        X170LB.Static_B.ToString());
                else if (RB_x170_Effect_Breath.IsChecked == true)
                    SetRGBText(
                        X170LB.Breath_R.ToString(),
                        X170LB.Breath_G.ToString(),
                        X170LB.Breath_B.ToString());
                else if (RB_x170_Effect_Blink.IsChecked == true)
                    SetRGBText(
                        X170LB.Blink_R.ToString(),
                        X170LB.Blink_G.ToString(),
                        X170LB.Blink_B.ToString());
                else if (RB_x170_Effect_Meteor.IsChecked == true)
                    SetRGBText(
                        X170LB.Meteor_R.ToString(),
                        X170LB.Meteor_G.ToString(),
                        X170LB.Meteor_B.ToString());
            }

        }

        /// <summary>
        /// Sets the three color boxes in one place, from strings the callers have already
        /// formatted, normally byte values from 0 to 255.
        /// </summary>
        private void SetRGBText(string R, string G, string B)
        {
            txt_color_red.Text = R;
            txt_color_green.Text = G;
            txt_color_blue.Text = B;
        }

        /// <summary>
        /// The color grid ends up enabled only when ColorUI is true and KB.Status is not 0. For
        /// example, (true, status 0) disables it, (true, status 2) enables it, and ColorUI false
        /// disables it for any status. KBUI sets canvas_KB_layout.IsEnabled directly and leaves
        /// IsHitTestVisible as it was.
        /// </summary>
        private void Show_Color_KBLayout_UI(bool ColorUI, bool KBUI)
        {
            if (ColorUI)
            {
                if (KB.Status == 0)
                {
                    grid_color.IsEnabled = false;
                }
                else
                {
                    grid_color.IsEnabled = true;
                }
            }
            else
            {
                grid_color.IsEnabled = ColorUI;
            }

            if (KBUI)
            {
                canvas_KB_layout.IsEnabled = true;
            }
            else
            {
                canvas_KB_layout.IsEnabled = false;
            }
        }
        /// <summary>
        /// Maps the mouse position, in device-independent units, to a bitmap pixel by ratio. For
        /// example, an image shown 200 wide over a 400-pixel bitmap turns mouse X 50 into pixel 50
        /// / 200 * 400 = 100. The cropped single pixel is copied as 4 bytes with stride 4. Reading
        /// red from byte 2 and blue from byte 0 assumes a 32-bit blue-green-red-alpha pixel order.
        /// The image source must be a BitmapSource, and X and Y must stay below the pixel size, or
        /// the crop fails.
        /// </summary>
        private void BTN_color_picker_MouseMove(object sender, MouseEventArgs e)
        {
            // The flag is cleared before the boxes are rewritten, so any handler that checks it
            // while the boxes change sees false.
            txt_color_isKeyboardFocus = false;
            BitmapSource source = image_color_picker.Source as BitmapSource;
            Point mousePoint = e.GetPosition(image_color_picker);
            int X = (int)(mousePoint.X / image_color_picker.ActualWidth * source.PixelWidth);
            int Y = (int)(mousePoint.Y / image_color_picker.ActualHeight * source.PixelHeight);
            CroppedBitmap pixel = new CroppedBitmap(source, new Int32Rect(X, Y, 1, 1));
            byte[] pixels = new byte[4];
            pixel.CopyPixels(pixels, 4, 0);
            txt_color_red.Text = Convert.ToString(pixels[2]);
            txt_color_green.Text = Convert.ToString(pixels[1]);
            txt_color_blue.Text = Convert.ToString(pixels[0]);
        }
        /// <summary>
        /// Works the same way as the picker above, but samples image_color_picker_whole with its
        /// own size. The same pixel byte order and bounds apply.
        /// </summary>
        private void BTN_color_picker_whole_MouseMove(object sender, MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            BitmapSource source = image_color_picker_whole.Source as BitmapSource;
            Point mousePoint = e.GetPosition(image_color_picker_whole);
            int X = (int)(mousePoint.X / image_color_picker_whole.ActualWidth * source.PixelWidth);
            int Y = (int)(mousePoint.Y / image_color_picker_whole.ActualHeight * source.PixelHeight);
            CroppedBitmap pixel = new CroppedBitmap(source, new Int32Rect(X, Y, 1, 1));
            byte[] pixels = new byte[4];
            pixel.CopyPixels(pixels, 4, 0);
            txt_color_red.Text = Convert.ToString(pixels[2]);
            txt_color_green.Text = Convert.ToString(pixels[1]);
            txt_color_blue.Text = Convert.ToString(pixels[0]);
        }

        /// <summary>
        /// Hovering has already written the color into the boxes, so clicking only needs to call
        /// Set_color.
        /// </summary>
        private void BTN_color_picker_Click(object sender, RoutedEventArgs e)
        {
            Set_color();
        }

        /// <summary>
        /// Clicking the red swatch calls Set_color with the color its mouse-move handler has
        /// already written into the boxes.
        /// </summary>
        private void BTN_color_plate_red_Click(object sender, RoutedEventArgs e)
        {
            Set_color();
        }

        /// <summary>
        /// The swatch color is taken from the button's BorderBrush, so changing that brush changes
        /// the color written into the boxes. The brush must be set, or the read throws.
        /// </summary>
        private void BTN_color_plate_red_MouseMove(object sender, MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            txt_color_red.Text = (BTN_color_plate_red.BorderBrush.GetValue(SolidColorBrush.ColorProperty) as System.Windows.Media.Color?).Value.R.ToString();
            txt_color_green.Text = (BTN_color_plate_red.BorderBrush.GetValue(SolidColorBrush.ColorProperty) as System.Windows.Media.Color?).Value.G.ToString();
            txt_color_blue.Text = (BTN_color_plate_red.BorderBrush.GetValue(SolidColorBrush.ColorProperty) as System.Windows.Media.Color?).Value.B.ToString();
        }

        /// <summary>
        /// Works like the red swatch, reading BTN_color_plate_pink's BorderBrush into the boxes.
        /// </summary>
        private void BTN_color_plate_pink_MouseMove(object sender, MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            txt_color_red.Text = (BTN_color_plate_pink.BorderBrush.GetValue(SolidColorBrush.ColorProperty) as System.Windows.Media.Color?).Value.R.ToString();
            txt_color_green.Text = (BTN_color_plate_pink.BorderBrush.GetValue(SolidColorBrush.ColorProperty) as System.Windows.Media.Color?).Value.G.ToString();
            txt_color_blue.Text = (BTN_color_plate_pink.BorderBrush.GetValue(SolidColorBrush.ColorProperty) as System.Windows.Media.Color?).Value.B.ToString();
        }

        /// <summary>
        /// Works like the red swatch, reading BTN_color_plate_purple's BorderBrush.
        /// </summary>
        private void BTN_color_plate_purple_MouseMove(object sender, MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            txt_color_red.Text = (BTN_color_plate_purple.BorderBrush.GetValue(SolidColorBrush.ColorProperty) as System.Windows.Media.Color?).Value.R.ToString();
            txt_color_green.Text = (BTN_color_plate_purple.BorderBrush.GetValue(SolidColorBrush.ColorProperty) as System.Windows.Media.Color?).Value.G.ToString();
            txt_color_blue.Text = (BTN_color_plate_purple.BorderBrush.GetValue(SolidColorBrush.ColorProperty) as System.Windows.Media.Color?).Value.B.ToString();
        }
    }
}
