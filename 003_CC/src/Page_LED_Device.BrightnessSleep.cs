/*
 * Keeps a backlit-keyboard settings page in step with the keyboard object KB: the brightness and
 * speed sliders, the effect-name text, and whether the colour grid (grid_color) can be used.
 * Whether the grid is enabled depends on KBType, the selected LED mode radio buttons and whether
 * the lighting is on. Brightness and language change handlers queue their work on the UI thread
 * through the Dispatcher, then re-read KB and redraw. The sleep-timer methods convert between a
 * total in seconds held in KB.SleepTimer and three hour, minute and second combo boxes, enforcing
 * a 5-second minimum. While code changes those boxes, the sleep_timer_init flag is cleared so the
 * selection handler ignores the changes. The last handler starts a rubber-band selection over the
 * per-key checkboxes: it draws myRect, adjusts which keys stay checked and captures the mouse for
 * the drag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace CC
{
    /// <summary>
    /// Page_LED_Device.xaml 的互動邏輯
    /// </summary>
    public partial class Page_LED_Device : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Sets grid_color.IsEnabled from brightness br and KB.Status for the selected mode; KBType
        /// 1 and types other than 2, 3 and 6 leave it untouched. In every branch the rule is the
        /// same: disabled when br is 0 or KB.Status is 0, otherwise enabled. If no branch matches,
        /// the grid keeps its previous state.
        /// </summary>
        void UpdateGridColor(int br)
        {
            if (KBType != 1)
            {
                if( (KBType == 2) || (KBType == 6) )
                {
                    // For types 2 and 6 the grid is only updated outside KB effect mode; a null
                    // IsChecked counts as unchecked here.
                    if ((RB_LEDMode_KB_Effect.IsChecked == false) | (RB_LEDMode_KB_Effect.IsChecked == null))
                    {
                        if ((br == 0) || (KB.Status == 0))
                        {
                            grid_color.IsEnabled = false;
                        }
                        else
                        {
                            grid_color.IsEnabled = true;
                        }
                    }
                }else if( KBType == (int)Device.Type.KB_Perkey)
                {
                    // Per-key static mode decides on its own and returns, so none of the effect
                    // checks below run.
                    if ( (RB_LEDMode_Perkey_static.IsChecked != null) &&( RB_LEDMode_Perkey_static.IsChecked == true))
                    {
                        if ((br == 0) || (KB.Status == 0))
                        {
                            grid_color.IsEnabled = false;
                        }
                        else
                        {
                            grid_color.IsEnabled = true;
                        }
                        return;
                    }
                    // The effect checks below are separate ifs, not else-ifs; each one applies
                    // only when both the effect and its custom option are checked.
                    if ((RB_PerKey_Effect_wave.IsChecked != null) &&( RB_PerKey_Effect_wave.IsChecked == true))
                    {
                        if( (RB_Wave_Custom.IsChecked != null) && (RB_Wave_Custom.IsChecked == true))
                        {
                            // Wave custom, like Scan, Random and Snake custom below, only touches
                            // the grid when KB.SupportPerkeyNewEffect() is true; otherwise the
                            // grid keeps its current state.
                            if (KB.SupportPerkeyNewEffect() == true)
                            {
                                if ((br == 0) || (KB.Status == 0))
                                {
                                    grid_color.IsEnabled = false;
                                }
                                else
                                {
                                    grid_color.IsEnabled = true;
                                }
                            }
                        }
                    }
        
                    // Breath custom, like Blink and Ripple custom below, needs no
                    // SupportPerkeyNewEffect check.
                    if ((RB_PerKey_Effect_Breath.IsChecked != null) &&( RB_PerKey_Effect_Breath.IsChecked == true))
                    {
                        if( (RB_Perkey_Breath_custom.IsChecked != null) && (RB_Perkey_Breath_custom.IsChecked == true))
                        {
                            if ((br == 0) || (KB.Status == 0))
                            {
                                grid_color.IsEnabled = false;
                            }
                            else
                            {
                                grid_color.IsEnabled = true;
                            }
                        }
                    }

                    if ((RB_PerKey_Effect_Scan.IsChecked != null) &&( RB_PerKey_Effect_Scan.IsChecked == true))
                    {
                        if( (RB_Perkey_Scan_Custom.IsChecked != null) && (RB_Perkey_Scan_Custom.IsChecked == true))
                        {
                            if (KB.SupportPerkeyNewEffect() == true)
                            {
                                if ((br == 0) || (KB.Status == 0))
                                {
                                    grid_color.IsEnabled = false;
                                }
                                else
                                {
                                    grid_color.IsEnabled = true;
                                }
                            }
                        }
                    }

                    if ((RB_PerKey_Effect_Blink.IsChecked != null) &&( RB_PerKey_Effect_Blink.IsChecked == true))
                    {
                        if( (RB_Perkey_Blink_custom.IsChecked != null) && (RB_Perkey_Blink_custom.IsChecked == true))
                        {
                            if ((br == 0) || (KB.Status == 0))
                            {
                                grid_color.IsEnabled = false;
                            }
                            else
                            {
                                grid_color.IsEnabled = true;
                            }
                        }
                    }
                    if ((RB_PerKey_Effect_Random.IsChecked != null) && (RB_PerKey_Effect_Random.IsChecked == true))
                    {
                        if ((RB_Perkey_Random_custom.IsChecked != null) && (RB_Perkey_Random_custom.IsChecked == true))
                        {
                            if (KB.SupportPerkeyNewEffect() == true)
                            {
                                if ((br == 0) || (KB.Status == 0))
                                {
                                    grid_color.IsEnabled = false;
                                }
                                else
                                {
                                    grid_color.IsEnabled = true;
                                }
                            }
                        }
                    }
                    if ((RB_PerKey_Effect_ripple.IsChecked != null) && (RB_PerKey_Effect_ripple.IsChecked == true))
                    {
                        if ((RB_Perkey_Ripple_custom.IsChecked != null) && (RB_Perkey_Ripple_custom.IsChecked == true))
                        {
                            if ((br == 0) || (KB.Status == 0))
                            {
                                grid_color.IsEnabled = false;
                            }
                            else
                            {
                                grid_color.IsEnabled = true;
                            }
                        }
                    }
                    if ((RB_PerKey_Effect_Snake.IsChecked != null) && (RB_PerKey_Effect_Snake.IsChecked == true))
                    {
                        if ((RB_Snake_Custom.IsChecked != null) && (RB_Snake_Custom.IsChecked == true))
                        {
                            if (KB.SupportPerkeyNewEffect() == true)
                            {
                                if ((br == 0) || (KB.Status == 0))
                                {
                                    grid_color.IsEnabled = false;
                                }
                                else
                                {
                                    grid_color.IsEnabled = true;
                                }
                            }
                        }
                    }
                    // The Fn effect has no custom sub-option, so the grid follows brightness and
                    // status directly.
                    if ((RB_PerKey_Effect_Fn.IsChecked != null) && (RB_PerKey_Effect_Fn.IsChecked == true))
                    {
                        if ((br == 0) || (KB.Status == 0))
                        {
                            grid_color.IsEnabled = false;
                        }
                        else
                        {
                            grid_color.IsEnabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies an on/off status to KB and the UI. A status of 0 forces the slider to 0 and
        /// disables the colour grid; any non-zero value turns KB on and loads the device brightness
        /// into the slider.
        /// </summary>
        public void UpdateKbStatus(int status)
        {
            if (status == 0)
            {
                // KB.Status is only written for types 2, 6 and 22 when turning off; for other
                // types only the UI changes.
                if ((KBType == 2) || (KBType == 6)
                    || (KBType == 22))
                {
                    KB.Status = 0;
                }
                KbBrightnessSlider.Value = 0;
                grid_color.IsEnabled = false;
            }
            else
            {
                KB.Status = 1;
                // The parameter is reused to hold the level returned by UpdateCurrentBrightness,
                // so the checks below test the brightness level, not the incoming status.
                status = KB.UpdateCurrentBrightness();
                KbBrightnessSlider.Value = status;
                if ((status == 0)
                    || (RB_LEDMode_Perkey_Effect.IsChecked == true)
                    || (RB_LEDMode_KB_Effect.IsChecked == true))
                {
                    grid_color.IsEnabled = false;
                }

                // Per-key effect mode hands the layout to Show_UI_Perkey(2); otherwise the grid is
                // enabled here unless it was disabled just above.
                if ((RB_LEDMode_Perkey_Effect.IsChecked == true))
                {
                    Show_UI_Perkey(2);
                }
                else if ((status != 0) && (RB_LEDMode_KB_Effect.IsChecked != true))
                {
                    grid_color.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// Reads the speed from X170LB when the light-bar mode is selected, otherwise from KB.
        /// </summary>
        public void UpdateSpeedUI()
        {
            if ((RB_LEDMode_LightBarX170.IsChecked == true))
            {
                KbSpeedSlider.Value = X170LB.Speed;
            }
            else
            {
                KbSpeedSlider.Value = KB.Speed;
            }
        }
        public void UpdateBrightnessEvent(Object sender, EventArgs e)
        {
            // BeginInvoke queues the work on the UI thread, so this handler may be raised from
            // another thread; it returns before the update runs.
            this.Dispatcher.BeginInvoke(new Action(() => {//update ui panel event
                // Brightness and status are re-read from KB first because UpdateBrightnessUI reads
                // KB.Status and KB.GetBrightness().
                KB.UpdateCurrentBrightness();
                KB.UpdateCurrentStatus();
                UpdateBrightnessUI();//update UI
            }));
        }
        public void UpdateUILanguageEvent(Object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() => {//update ui panel event
                // UpdateUIModeText runs after the language reload and LoadMultiLang because it
                // copies its text from radio button tooltips.
                Global.MultiLang.Update_lang();
                LoadMultiLang();
                UpdateUIModeText();
                
                // Forces grid_KB_ALL to re-render after the text changes.
                grid_KB_ALL.InvalidateVisual();
            }));
        }

        /// <summary>
        /// Copies the tooltip of the radio button matching KB.Mode into T_KB_Effect_mode. For
        /// example, Mode 4 shows the wave button's tooltip. Mode 1, and any value outside 0 and 2
        /// to 7, leaves the text unchanged. The matching button's ToolTip must be non-null, or
        /// ToString throws.
        /// </summary>
        void UpdateUIModeText()
        {
            switch (KB.Mode)
            {
                default:
                    break;
                case 0:
                    T_KB_Effect_mode.Text = RB_KB_Effect_random.ToolTip.ToString();
                    break;
                case 2:
                    T_KB_Effect_mode.Text = RB_KB_Effect_Breath.ToolTip.ToString();
                    break;
                case 3:
                    T_KB_Effect_mode.Text = RB_KB_Effect_cycle.ToolTip.ToString();
                    break;
                case 4:
                    T_KB_Effect_mode.Text = RB_KB_Effect_wave.ToolTip.ToString();
                    break;
                case 5:
                    T_KB_Effect_mode.Text = RB_KB_Effect_Dance.ToolTip.ToString();
                    break;
                case 6:
                    T_KB_Effect_mode.Text = RB_KB_Effect_Tempo.ToolTip.ToString();
                    break;
                case 7:
                    T_KB_Effect_mode.Text = RB_KB_Effect_Flash.ToolTip.ToString();
                    break;
            }
        }
        /// <summary>
        /// Update  UI Brightness mode
        /// </summary>
        public void UpdateBrightnessUI()
        {
            // KBType 1 is treated as always on, so the slider always shows the level and the grid
            // checks below use status 1.
            int kb_status = KB.Status;
            int level = KB.GetBrightness();

            if(KBType == 1)
            {
                kb_status = 1;
            }
            // Unlike UpdateGridColor, only the on/off status decides the grid here; a level of 0
            // with status 1 still enables it.
            if (kb_status == 0)
            {
                KbBrightnessSlider.Value = 0;
            }
            else
            {
                KbBrightnessSlider.Value = level;
            }

            if ((RB_LEDMode_Perkey_Effect.IsChecked == true))
            {
                // Blink, Breath and Ripple with their custom option follow the status without a
                // SupportPerkeyNewEffect check.
                if (((RB_PerKey_Effect_Blink.IsChecked == true) &&( RB_Perkey_Blink_custom.IsChecked == true)) ||
                    ((RB_PerKey_Effect_Breath.IsChecked == true) && (RB_Perkey_Breath_custom.IsChecked == true)) ||
                    ((RB_PerKey_Effect_ripple.IsChecked ==true)&& (RB_Perkey_Ripple_custom.IsChecked == true)))
                {
                    if (kb_status == 0)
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
                    // Wave, Scan, Random and Snake custom each return once matched; when
                    // SupportPerkeyNewEffect() is false, the grid keeps its previous state.
                    if (RB_PerKey_Effect_wave.IsChecked == true)
                    {
                        if (RB_Wave_Custom.IsChecked == true)
                        {
                            if (KB.SupportPerkeyNewEffect() == true)
                            {
                                if (kb_status == 0)
                                {
                                    grid_color.IsEnabled = false;
                                }
                                else
                                {
                                    grid_color.IsEnabled = true;
                                }
                            }
                            return;
                        }
                    }
                    if (RB_PerKey_Effect_Scan.IsChecked == true)
                    {
                        if (RB_Perkey_Scan_Custom.IsChecked == true)
                        {
                            if (KB.SupportPerkeyNewEffect() == true)
                            {
                                if (kb_status == 0)
                                {
                                    grid_color.IsEnabled = false;
                                }
                                else
                                {
                                    grid_color.IsEnabled = true;
                                }
                            }
                            return;
                        }
                    }
                    if (RB_PerKey_Effect_Random.IsChecked == true)
                    {
                        if (RB_Perkey_Random_custom.IsChecked == true)
                        {
                            if (KB.SupportPerkeyNewEffect() == true)
                            {
                                if (kb_status == 0)
                                {
                                    grid_color.IsEnabled = false;
                                }
                                else
                                {
                                    grid_color.IsEnabled = true;
                                }
                            }
                            return;
                        }
                    }
                    if (RB_PerKey_Effect_Snake.IsChecked == true)
                    {
                        if (RB_Snake_Custom.IsChecked == true)
                        {
                            if (KB.SupportPerkeyNewEffect() == true)
                            {
                                if (kb_status == 0)
                                {
                                    grid_color.IsEnabled = false;
                                }
                                else
                                {
                                    grid_color.IsEnabled = true;
                                }
                            }
                            return;
                        }
                    }
                    // Fn follows the status; any other per-key effect, or an effect without its
                    // custom option, disables the grid.
                    if ((RB_PerKey_Effect_Fn.IsChecked != null) && (RB_PerKey_Effect_Fn.IsChecked == true))
                    {
                        if (kb_status == 0)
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
                        grid_color.IsEnabled = false;
                    }

                }
            }
            else
            {
                // Outside per-key effect mode, per-key static follows the status; other modes are
                // disabled when off or when KB effect mode is checked.
                if (RB_LEDMode_Perkey_static.IsChecked == true)
                {
                    if (kb_status == 0)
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
                    if ((kb_status == 0) ||
                        (RB_LEDMode_KB_Effect.IsChecked == true))
                    {
                        grid_color.IsEnabled = false;
                    }
                    else
                    {
                        grid_color.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Applies a brightness level from elsewhere to the slider, and for some types to KB, then
        /// sets the colour grid from that level. Unlike UpdateBrightnessUI it uses the level
        /// itself, so a level of 0 disables the grid.
        /// </summary>
        public void UpdateBrightnessStatus(int level)
        {
            // For type 3 the slider shows 0 while KB is off, whatever level was passed.
            if ((KBType == (int)Device.Type.KB_Perkey) )
            {
                if(KB.Status == 0)
                {
                    level = 0;
                }
                KbBrightnessSlider.Value = level;
            }else
            if ((KBType == 2) || (KBType == 6) ||
                (KBType == 22))
            {
                if (KB.Status == 0)
                {
                    level = 0;
                }
                // Only levels 0 to 4 are acted on: 0 turns KB off, and 1 to 4 turn it on and send
                // SetBrightnessLevel. Any other value leaves KB and the slider unchanged, yet the
                // grid checks below still treat it as on. For example, level 5 in per-key static
                // mode enables the grid.
                switch (level)
                {
                    default:
                        break;
                    case 0:
                        KB.Status = 0;
                        KbBrightnessSlider.Value = 0;
                        break;
                    case 1:
                        KB.Status = 1;
                        KB.SetBrightnessLevel(1);
                        KbBrightnessSlider.Value = 1;
                        break;
                    case 2:
                        KB.Status = 1;
                        KB.SetBrightnessLevel(2);
                        KbBrightnessSlider.Value = 2;
                        break;
                    case 3:
                        KB.Status = 1;
                        KB.SetBrightnessLevel(3);
                        KbBrightnessSlider.Value = 3;

                        break;
                    case 4:
                        KB.Status = 1;
                        KB.SetBrightnessLevel(4);
                        KbBrightnessSlider.Value = 4;
                        break;
                }
            }else
            {
                // Other types show the passed value as it is.
                KbBrightnessSlider.Value = level;
            }

            // Matches UpdateBrightnessUI for Blink, Breath and Ripple custom, but every other
            // per-key effect is disabled without checking SupportPerkeyNewEffect or Fn.
            if ((RB_LEDMode_Perkey_Effect.IsChecked == true))
            {
                if (((RB_PerKey_Effect_Blink.IsChecked == true) && (RB_Perkey_Blink_custom.IsChecked == true)) ||
                    ((RB_PerKey_Effect_Breath.IsChecked == true) && (RB_Perkey_Breath_custom.IsChecked == true)) ||
                    ((RB_PerKey_Effect_ripple.IsChecked == true) && (RB_Perkey_Ripple_custom.IsChecked == true)))
                {
                    if ((level == 0))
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
                    grid_color.IsEnabled = false;
                }
            }          
            else if (RB_LEDMode_Perkey_static.IsChecked == true)
            {
                if (level == 0)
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
                if ((level == 0) ||
                    (RB_LEDMode_KB_Effect.IsChecked == true))
                {
                    grid_color.IsEnabled = false;
                }
                else
                {
                    grid_color.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// Loads the sleep-timer controls from KB through UpdateSleepTimerUI.
        /// </summary>
        public void LoadKBSleepTimer()
        {
            UpdateSleepTimerUI();
        }

        public void UpdateSleepTimerUI()
        {
            // A trigger of 0 shows the timer as off without clearing KB.SleepTimer, which
            // RB_KBSleepTimer_ON_Click later reads back.
            if (KB.SleepTimerTrigger == 0)
            {
                UpdateSleepStatus(0);

            }
            else
            {
                UpdateSleepStatus(KB.SleepTimer);
            }

        }

        /// <summary>
        /// Shows a total in seconds. A value of 0 selects Off and hides the time boxes. A value
        /// under 7200 (2 hours) is split into hours, minutes and seconds, e.g. 3725 becomes 1 h, 2
        /// min, 5 s. A value of 7200 or more shows 0 h, 0 min and DEFAULT_SLEEP_TIME seconds
        /// instead.
        /// </summary>
        private void UpdateSleepStatus(int kb_sleep_timer)
        {
            if (kb_sleep_timer.Equals(0))//off
            {
                RB_KBSleepTimer_OFF.IsChecked = true;
                Canvas_sleep_timer_btn.Visibility = Visibility.Hidden;
            }
            else if (kb_sleep_timer < (3600 * 2))
            {
                RB_KBSleepTimer_ON.IsChecked = true;
                Canvas_sleep_timer_btn.Visibility = Visibility.Visible;
                // A negative value also takes this branch: integer division gives 0 hours, 0
                // minutes and negative seconds, which SetUISleepTimer raises to 5.
                SetUISleepTimer(kb_sleep_timer / 60 / 60, kb_sleep_timer / 60 % 60, kb_sleep_timer % 60);
                // Switches the seconds list to match the hours and minutes just selected.
                UpdateSleepSecCbo();
            }
            else
            {
                RB_KBSleepTimer_ON.IsChecked = true;
                Canvas_sleep_timer_btn.Visibility = Visibility.Visible;
                // Only the boxes show the default here; KB.SleepTimer is changed only if
                // DEFAULT_SLEEP_TIME is under 5.
                SetUISleepTimer(0, 0, DEFAULT_SLEEP_TIME);
                UpdateSleepSecCbo();
            }
        }

        /// <summary>
        /// Selects hh, mm and ss in the three combo boxes with sleep_timer_init cleared, so
        /// SleepTimerCustom_SelectionChanged ignores these changes and nothing is sent to the
        /// keyboard.
        /// </summary>
        private void SetUISleepTimer(int hh, int mm, int ss)
        {
            sleep_timer_init = false;
            // Totals under 5 seconds are raised to 5. KB.SleepTimer is set to 5 without a hardware
            // call, and the recursive call takes the else branch and selects 0, 0, 5.
            if((hh == 0) & (mm == 0)&(ss<MIN_KB_SLEEP_TIME))
            {
                KB.SleepTimer = MIN_KB_SLEEP_TIME;
                SetUISleepTimer(0, 0, MIN_KB_SLEEP_TIME);
            }
            else
            {
                SleepTimerHourCustom.SelectedItem = hh;
                SleepTimerMinCustom.SelectedItem = mm;
                SleepTimerSecCustom.SelectedItem = ss;
            }


            // Re-arms the selection handler so user changes are handled again.
            sleep_timer_init = true;
        }
        /// <summary>
        /// RB_KBSleepTimer_OFF_Click
        /// set sleep timer off
        /// </summary>
        private void RB_KBSleepTimer_OFF_Click(object sender, RoutedEventArgs e)
        {
            // Only the trigger is cleared; KB.SleepTimer keeps its time for the next ON click.
            KB.SleepTimerTrigger = 0;
            Canvas_sleep_timer_btn.Visibility = Visibility.Hidden;
            KB.SetSleepTimerTriggerOff();
        }
        /// <summary>
        /// RB_KBSleepTimer_ON_Click
        /// set sleep timer  on
        /// </summary>
        private void RB_KBSleepTimer_ON_Click(object sender, RoutedEventArgs e)
        {
            KB.SleepTimerTrigger = 1;
            Canvas_sleep_timer_btn.Visibility = Visibility.Visible;
            // The boxes are set before the hardware call because SetUISleepTimer may raise
            // KB.SleepTimer to 5, and that raised value is the one sent. For example, a stored 3
            // shows 0, 0, 5 and sends 5. The stored time is not capped at 2 hours here.
            SetUISleepTimer(KB.SleepTimer / 60 / 60, KB.SleepTimer / 60 % 60, KB.SleepTimer % 60);
            KB.SetSleepTimerTrigger(KB.SleepTimer);
        }

        private void SleepTimerCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes made by code while sleep_timer_init is false are ignored, so only user
            // selections reach the keyboard.
            if (!sleep_timer_init)
            {
                return;
            }

            // A box with no selection leaves the time incomplete, so nothing is sent.
            if ((SleepTimerSecCustom.SelectedIndex == -1) ||
                (SleepTimerMinCustom.SelectedIndex == -1) ||
                (SleepTimerHourCustom.SelectedIndex == -1))
            {
                return;
            }

            int hh = (int)SleepTimerHourCustom.SelectedItem;
            int mm = (int)SleepTimerMinCustom.SelectedItem;
            int ss = (int)SleepTimerSecCustom.SelectedItem;

            // A total under 5 seconds is not sent. Moving the seconds box to 5 raises this handler
            // again while sleep_timer_init is true, and that pass sends the 5-second time.
            if ((hh == 0) & (mm == 0) & (ss < MIN_KB_SLEEP_TIME))
            {
                SleepTimerSecCustom.SelectedItem = MIN_KB_SLEEP_TIME;
            }
            else
            {
                // Total in seconds; for example, 1 h 2 min 5 s gives 5 + 120 + 3600 = 3725.
                KB.SleepTimer = ss + (mm * 60) + (hh * 60 * 60);
                KB.SetSleepTimerTrigger(KB.SleepTimer);

            }
            // Rebuilds the seconds list after each change, so setting hours and minutes to 0
            // removes seconds 0 to 4 from the list.
            UpdateSleepSecCbo();
        }


        /// <summary>
        /// Sends the time selected in the boxes to KB, unless a box is empty or the timer is off,
        /// with the same 5-second floor. It does not check sleep_timer_init or rebuild the seconds
        /// list.
        /// </summary>
        private void SetSleepTimer()
        {
            if ((SleepTimerSecCustom.SelectedIndex == -1) ||
               (SleepTimerMinCustom.SelectedIndex == -1) ||
               (SleepTimerHourCustom.SelectedIndex == -1))
            {
                return;
            }

            if ((RB_KBSleepTimer_OFF.IsChecked == true))
            {
                return;
            }

            int hh, mm, ss;
            hh = (int)SleepTimerHourCustom.SelectedItem;
            mm = (int)SleepTimerMinCustom.SelectedItem;
            ss = (int)SleepTimerSecCustom.SelectedItem;

            if ((hh == 0) & (mm == 0) & (ss < MIN_KB_SLEEP_TIME))
            {
                // Setting the seconds to 5 raises SleepTimerCustom_SelectionChanged, which sends
                // the time if sleep_timer_init is true.
                SleepTimerSecCustom.SelectedItem = MIN_KB_SLEEP_TIME;
            }
            else
            {
                KB.SleepTimer = ss + (mm * 60) + (hh * 60 * 60);
                KB.SetSleepTimerTrigger(KB.SleepTimer);
            }
        }

        /// <summary>
        /// Keeps the seconds list in step with hours and minutes. When both are 0 the list is 5 to
        /// 59, so no total under 5 seconds can be picked; otherwise it is 0 to 59. Does nothing for
        /// KBType 0.
        /// </summary>
        void UpdateSleepSecCbo()
        {
            if (this.KBType == (int)Device.Type.None)
            {
                return;
            }
            // Cleared so the ItemsSource swap and selection restore do not reach
            // SleepTimerCustom_SelectionChanged.
            sleep_timer_init = false;
            if ((int)SleepTimerHourCustom.SelectedValue == 0 && (int)SleepTimerMinCustom.SelectedValue == 0)
            {
                // More than 55 items means the full 0 to 59 list (60 items) is loaded. The short
                // list has exactly 55 items, so it is not rebuilt again.
                if (SleepTimerSecCustom.Items.Count > 55)
                {

                    // The selected value is saved and re-selected by value in the new list.
                    var select_sec_item = SleepTimerSecCustom.SelectedItem;
                    SleepTimerSecCustom.ItemsSource = null;
                    List<int> Secondsdata = new List<int>();
                    for (var i = MIN_KB_SLEEP_TIME; i < 60; i++)
                    {
                        Secondsdata.Add(i);
                    }
                    SleepTimerSecCustom.ItemsSource = Secondsdata;
                    SleepTimerSecCustom.SelectedItem = select_sec_item;
                }
            }
            else
            {
                // Fewer than 60 items means the short 5 to 59 list is loaded and must be widened.
                if (SleepTimerSecCustom.Items.Count < 60)
                {
                    var select_sec_item = SleepTimerSecCustom.SelectedItem;

                    SleepTimerSecCustom.ItemsSource = null;                    
                    List<int> Secondsdata = new List<int>();
                    for (var i = 0; i < 60; i++)
                    {
                        Secondsdata.Add(i);
                    }
                    
                    SleepTimerSecCustom.ItemsSource = Secondsdata;
                    SleepTimerSecCustom.SelectedItem = select_sec_item;
                }
            }
            sleep_timer_init = true;
        }
        #region //partial keyboard light effect

        /// <summary>
        /// The three zone buttons and the colour picker's MouseLeave each refresh the RGB text
        /// through UpdateRGBText.
        /// </summary>
        private void RB_KB_Partial_left_Click(object sender, RoutedEventArgs e)
        {
            UpdateRGBText();
        }

        private void RB_KB_Partial_Mid_Click(object sender, RoutedEventArgs e)
        {
            UpdateRGBText();
        }

        private void RB_KB_Partial_right_Click(object sender, RoutedEventArgs e)
        {
            UpdateRGBText();
        }

        private void BTN_color_picker_MouseLeave(object sender, MouseEventArgs e)
        {
            UpdateRGBText();
        }


        /// <summary>
        /// Hovering into or out of a zone button redraws grid_KB_ALL.
        /// </summary>
        private void RB_KB_Partial_MouseLeave(object sender, MouseEventArgs e)
        {
            grid_KB_ALL.InvalidateVisual();
        }

        private void RB_KB_Partial_MouseEnter(object sender, MouseEventArgs e)
        {
            grid_KB_ALL.InvalidateVisual();
        }

        #endregion
        /// <summary>
        /// Starts a rubber-band selection of per-key checkboxes; it works only for KBType 3 in
        /// per-key static mode. It records start_point, shows myRect there as a zero-size dashed
        /// rectangle and adjusts which keys are checked. It then sets is_mouse_trigger and captures
        /// the mouse on main, so the drag's later mouse events go to main even outside its bounds.
        /// </summary>
        private void main_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {         
            // Only an IsChecked of false returns; a null state lets the selection start.
            if((KBType != (int)Device.Type.KB_Perkey) ||
                (RB_LEDMode_Perkey_static.IsChecked == false))
            {
                return;
            }
          
            // The point is relative to this page, and the rectangle is placed through its Margin
            // from the top-left corner of main.
            start_point = e.GetPosition(this);
            myRect.Stroke = System.Windows.Media.Brushes.White;
            myRect.StrokeDashArray = new System.Windows.Media.DoubleCollection() { 2 };
            myRect.Fill = System.Windows.Media.Brushes.Transparent;
            myRect.HorizontalAlignment = HorizontalAlignment.Left;
            myRect.VerticalAlignment = VerticalAlignment.Top;
            myRect.Margin = new Thickness(start_point.X, start_point.Y, 0, 0);
            myRect.Height = 0;
            myRect.Width = 0;
            // myRect is reused between drags and only added to main once.
            if (!main.Children.Contains(myRect))
            {
                main.Children.Add(myRect);
            }
            // Without either Ctrl key a click starts a new selection; with Ctrl the current
            // selection is kept.
            if((Keyboard.IsKeyDown(Key.LeftCtrl)== false)
                && (Keyboard.IsKeyDown(Key.RightCtrl)==false))
            {
                // Finds the keys in kbl whose bounds strictly contain the point; a point exactly
                // on an edge matches no key.
                IEnumerable<KeyBoardLocation> hit_keys = kbl.Where(tmp => tmp.LeftPoint < start_point.X && tmp.RightPoint > start_point.X && tmp.TopPoint < start_point.Y && tmp.BottomPoint > start_point.Y);
                if (hit_keys.Count() != 0)
                {
                    // Every child of canvas_kb is cast to CheckBox, so any other child type throws
                    // InvalidCastException. All keys except the first hit, matched by Name, are
                    // unchecked; the hit key's own state is left as it was.
                    foreach (var child in canvas_kb.Children)
                    {
                        var key = (CheckBox)child;

                        var first_hit = hit_keys.First();
                        if (first_hit.Name.Equals(key.Name) == false)
                        {
                            key.IsChecked = false;
                        }
                    }
                }
                else
                {
                    // Clicking outside every key clears the whole selection.
                    foreach (var child in canvas_kb.Children)
                    {
                        var key = (CheckBox)child;
                        key.IsChecked = false;
                    }
                }
            }
            else
            {
                // With Ctrl, each checked key's KeyBoardLocation is looked up in kbl by Name and
                // appended to kbl_keep; checked boxes with no match in kbl are skipped.
                foreach (var child in canvas_kb.Children)
                {
                    var cb = (CheckBox)child;
                    if (cb.IsChecked == true)
                    {
                        int i = kbl.FindIndex(x => x.Name.Equals(cb.Name));
                        if (i != -1)
                        {
                            kbl_keep.Add(kbl[i]);
                        }
                    }
                }
            }
            // Marks that a drag selection is in progress.
            is_mouse_trigger = true;
            main.CaptureMouse();
        }
    }
}
