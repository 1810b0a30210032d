/*
 * Handles the interactive parts of the lighting settings page. Dragging with the left button draws
 * the rectangle myRect and ticks the key CheckBoxes in canvas_kb that it overlaps, using shared
 * drag state (start_point, end_point, is_mouse_trigger, kbl_last_time, kbl_keep) that
 * main_MouseMove reads and the button-up handler resets. The mode radio buttons hide and show the
 * keyboard, logo and light-bar panels, and each Click handler's changes are undone by the matching
 * Unchecked handler. The light-bar effect handlers read the stored state from X170LB, then send
 * the choice through Update_LightBar_UI (colour effects) or Update_LightBar_UI_OFF (effects
 * without a custom colour), which also repaint the preview. The palette MouseMove handlers copy a
 * swatch's border colour into the RGB text boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace CC
{
    /// <summary>
    /// Page_LED_Device.xaml 的互動邏輯
    /// </summary>
    public partial class Page_LED_Device : UserControl
    {
        /// <summary>
        /// Runs on every mouse move during a drag. It resizes myRect from start_point to the
        /// cursor, finds the keys in kbl that overlap it, and compares them with the previous
        /// move's hits so that it ticks keys entering the rectangle and unticks keys leaving it.
        /// </summary>
        private void main_MouseMove(object sender, MouseEventArgs e)
        {
            Point tmp_left_top;
            Point tmp_right_bottom;
            // When KBType is 3, dragging only selects keys while per-key static mode is checked.
            if ((KBType == (int)Device.Type.KB_Perkey) && ((bool)this.RB_LEDMode_Perkey_static.IsChecked == false)) return;
            if (e.LeftButton != MouseButtonState.Pressed) return;
            // is_mouse_trigger must already be set for a drag to count, and the button-up handler
            // clears it. A move with the button held but no armed drag is ignored.
            if (!is_mouse_trigger) return;//滑鼠左鍵未開啟績射?
            // Positions are taken relative to this control. The Margin set on myRect below uses
            // the same coordinates.
            end_point = e.GetPosition(this);

            // The signs of these offsets pick one of four drag directions. For example, start
            // (100,50) and end (40,80) give multi_x = -60 and multi_y = 30, so the left_down
            // branch places the top-left at (40,50) with width 60 and height 30. WPF rejects a
            // negative Width or Height, which is why each branch flips the sign.
            double multi_x = (end_point.X - start_point.X);//x軸位移
            double multi_y = (end_point.Y - start_point.Y);//y軸位移

            //*矩形繪製方向*
            if (multi_x >= 0.0 && multi_y >= 0.0)//right_down 右下
            {
                myRect.Margin = new Thickness(start_point.X, start_point.Y, 0.0, 0.0);//       调整左上角边距
                myRect.Width = multi_x;//设定矩形框宽度
                myRect.Height = multi_y;//设定矩形框高度
            }
            else if (multi_x >= 0.0 && multi_y < 0.0)//right_up 右上
            {
                myRect.Margin = new Thickness(start_point.X, end_point.Y, 0.0, 0.0);//       调整左上角边距
                myRect.Width = multi_x;//设定矩形框宽度
                myRect.Height = -multi_y;//设定矩形框高度
            }
            else if (multi_x < 0 && multi_y >= 0.0)//left_down 左下
            {
                myRect.Margin = new Thickness(end_point.X, start_point.Y, 0.0, 0.0);//       调整左上角边距
                myRect.Width = -multi_x;//设定矩形框宽度
                myRect.Height = multi_y;//设定矩形框高度
            }
            else if (multi_x < 0 && multi_y < 0.0)//left_up 左上
            {
                myRect.Margin = new Thickness(end_point.X, end_point.Y, 0.0, 0.0);//调整左上角边距
                myRect.Width = -multi_x;//设定矩形框宽度
                myRect.Height = -multi_y;//设定矩形框高度
            }

            //*遮罩方向*
            if (multi_x >= 0.0 && multi_y >= 0.0)
            {
                // The same four cases set the rectangle's normalised corners for the hit test.
                // tmp_left_top always holds the smaller X and Y, and tmp_right_bottom the larger.
                tmp_left_top = start_point;
                tmp_right_bottom = end_point;
            }
            else if (multi_x >= 0.0 && multi_y < 0.0)
            {
                tmp_left_top = new Point(start_point.X, end_point.Y);
                tmp_right_bottom = new Point(end_point.X, start_point.Y);
            }
            else if (multi_x < 0 && multi_y >= 0.0)
            {
                tmp_left_top = new Point(end_point.X, start_point.Y);
                tmp_right_bottom = new Point(start_point.X, end_point.Y);
            }
            else
            {
                tmp_left_top = end_point;
                tmp_right_bottom = start_point;
            }
            // A key is excluded only if it lies wholly left of, right of, above or below the
            // rectangle, so any key partly inside is selected. The comparisons are strict, so a
            // key whose edge exactly touches the rectangle counts as inside. The query is deferred
            // and runs again each time hits is enumerated below.
            var hits = from tmp in kbl
                      where
                      !(((tmp.LeftPoint < tmp_left_top.X) && (tmp.RightPoint < tmp_left_top.X)) ||
                      ((tmp.LeftPoint > tmp_right_bottom.X) && (tmp.RightPoint > tmp_right_bottom.X)) ||
                      ((tmp.TopPoint < tmp_left_top.Y) && (tmp.BottomPoint < tmp_left_top.Y)) ||
                      ((tmp.TopPoint > tmp_right_bottom.Y) && (tmp.BottomPoint > tmp_right_bottom.Y)))
                      select tmp;
            // kbl_last_time holds the keys that were inside the rectangle on the previous move. It
            // is empty on the first move after a button-up, because that handler clears it.
            if (kbl_last_time.Count() == 0)
            {
                // On the first move there is nothing to compare, so every hit key is ticked. The
                // foreach casts each child of canvas_kb to CheckBox, so that canvas must hold only
                // CheckBoxes.
                foreach (var tmp in hits)//如果是首次载入
                {
                    foreach (CheckBox key in canvas_kb.Children)
                    {
                        if (tmp.Name.Equals(key.Name))
                        {
                            key.IsChecked = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                // On later moves, keys still inside are removed from kbl_last_time and newly
                // covered keys are ticked. Afterwards kbl_last_time holds only the keys that left
                // the rectangle since the last move.
                foreach (var tmp in hits)
                {
                    if (kbl_last_time.Contains(tmp))//判断是否是上次选择的按键
                    {
                        kbl_last_time.Remove(tmp);//是的话就移除
                    }
                    else //否则就把该按键打开
                    {
                        foreach (CheckBox key in canvas_kb.Children)
                        {
                            if (tmp.Name.Equals(key.Name))
                            {
                                key.IsChecked = true;
                                break;
                            }
                        }
                    }
                }
                // Keys that left the rectangle are unticked unless a key with the same Name is in
                // kbl_keep. kbl_keep therefore protects its keys from being cleared when the
                // rectangle shrinks back over them.
                if (kbl_last_time.Count() != 0)
                {
                    foreach (var tmp in kbl_last_time)
                    {
                        bool status = false;
                        foreach (var tmp1 in kbl_keep)
                        {
                            if (tmp1.Name.Equals(tmp.Name)) { status = true; }
                        }
                        if (status == false)
                        {
                            foreach (CheckBox key in canvas_kb.Children)
                            {
                                if (tmp.Name.Equals(key.Name))
                                {
                                    key.IsChecked = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // This move's hits are stored as the baseline for the next move's comparison.
            kbl_last_time.Clear();
            foreach (var tmp in hits)
            {
                kbl_last_time.Add(tmp);
            }
        }
        /// <summary>
        /// Ends a drag. It removes the rectangle, redraws the keyboard grid and resets the shared
        /// drag state, so the next drag starts again in the first-move branch of main_MouseMove.
        /// </summary>
        private void main_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((KBType == (int)Device.Type.KB_Perkey) && ((bool)this.RB_LEDMode_Perkey_static.IsChecked == false)) return;

            // The Contains check lets this run safely even when no rectangle was added, for
            // example after a click without a drag.
            if (main.Children.Contains(myRect))
            {
                main.Children.Remove(myRect);
            }
            grid_KB_ALL.InvalidateVisual();
            is_mouse_trigger = false;
            // Both lists are cleared here, so a new drag starts with no previous hits and no
            // protected keys.
            kbl_last_time.Clear();
            kbl_keep.Clear();
            main.ReleaseMouseCapture();
        }
        /// <summary>
        /// Mouse-down on the template root is passed on to main_MouseLeftButtonDown, so pressing
        /// there starts a drag as well.
        /// </summary>
        private void templateRoot_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            main_MouseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// Switches the page to logo mode. The panels hidden depend on KBType: for 2 the
        /// keyboard-wide, partial and effect panels, and for 3 the per-key layout colour UI, speed
        /// and per-key effects. Brightness, sleep timer, key layout and per-key static controls are
        /// then hidden. The colour grid is enabled but the colour-picker button is disabled, and
        /// GridLogo is shown.
        /// </summary>
        private void RB_LEDMode_LOGO_Click(object sender, RoutedEventArgs e)
        {
            switch (KBType)
            {
                case 2:
                    grid_KB_ALL.Visibility = Visibility.Hidden;
                    grid_KB_Partial.Visibility = Visibility.Hidden;
                    Canvas_KB_Effect.Visibility = Visibility.Hidden;
                    break;
                case (int)Device.Type.KB_Perkey:
                    Show_Color_KBLayout_UI(true, false);
                    grid_LED_Speed.Visibility = Visibility.Hidden;
                    Canvas_Perkey_Effect.Visibility = Visibility.Hidden;
                    break;
            }
            grid_KB_Brightness.Visibility = Visibility.Hidden;
            grid_KB_Sleep_Timer.Visibility = Visibility.Hidden;
            grid_color.IsEnabled = true;
            BTN_color_picker.IsEnabled = false;
            canvas_KB_layout.Visibility = Visibility.Hidden;
            grid_perkey_static.Visibility = Visibility.Hidden;
            GridLogo.Visibility = Visibility.Visible;
            // The boot-effect checkbox is only touched on keyboards that support overriding the
            // boot effect. RB_LEDMode_LOGO_Unchecked shows it again under the same condition.
            if (KB.SupportOverrideBootEffect())
            {
                ChkKBSelectBootEffect.Visibility = Visibility.Hidden;
            }
            UpdateRGBText();
        }

        /// <summary>
        /// Reverses the shared changes made by RB_LEDMode_LOGO_Click when another mode is picked,
        /// including re-enabling the colour-picker button.
        /// </summary>
        private void RB_LEDMode_LOGO_Unchecked(object sender, RoutedEventArgs e)
        {
            grid_KB_Brightness.Visibility = Visibility.Visible;
            grid_KB_Sleep_Timer.Visibility = Visibility.Visible;
            BTN_color_picker.IsEnabled = true;
            if (KB.SupportOverrideBootEffect())
            {
                ChkKBSelectBootEffect.Visibility = Visibility.Visible;
            }
            GridLogo.Visibility = Visibility.Hidden;
            canvas_KB_layout.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Does the same as the logo click but shows GridLightBar. It leaves BTN_color_picker as it
        /// is.
        /// </summary>
        private void RB_LEDMode_LightBar_Click(object sender, RoutedEventArgs e)
        {
            switch (KBType)
            {
                case 2:
                    grid_KB_ALL.Visibility = Visibility.Hidden;
                    grid_KB_Partial.Visibility = Visibility.Hidden;
                    Canvas_KB_Effect.Visibility = Visibility.Hidden;
                    break;
                case (int)Device.Type.KB_Perkey:
                    Show_Color_KBLayout_UI(true, false);
                    grid_LED_Speed.Visibility = Visibility.Hidden;
                    Canvas_Perkey_Effect.Visibility = Visibility.Hidden;
                    break;
            }
            grid_KB_Brightness.Visibility = Visibility.Hidden;
            grid_KB_Sleep_Timer.Visibility = Visibility.Hidden;
            grid_color.IsEnabled = true;
            canvas_KB_layout.Visibility = Visibility.Hidden;
            grid_perkey_static.Visibility = Visibility.Hidden;
            GridLightBar.Visibility = Visibility.Visible;
            if (KB.SupportOverrideBootEffect())
            {
                ChkKBSelectBootEffect.Visibility = Visibility.Hidden;
            }
            UpdateRGBText();
        }
        private void RB_LEDMode_LightBar_Unchecked(object sender, RoutedEventArgs e)
        {
            grid_KB_Brightness.Visibility = Visibility.Visible;
            grid_KB_Sleep_Timer.Visibility = Visibility.Visible;
            if (KB.SupportOverrideBootEffect())
            {
                ChkKBSelectBootEffect.Visibility = Visibility.Visible;
            }
            GridLightBar.Visibility = Visibility.Hidden;
            canvas_KB_layout.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Greys out the light-bar mode button by setting its opacity to 0.3 and disabling it. This
        /// happens only when the keyboard reports light-bar support.
        /// </summary>
        private void DisableLightBar()
        {
            if (KB.SupportLightbar())
            {
                this.RB_LEDMode_LightBar.Opacity = 0.3;
                this.RB_LEDMode_LightBar.IsEnabled = false;
            }
        }
        /// <summary>
        /// Undoes DisableLightBar under the same support check, restoring full opacity and enabling
        /// the button.
        /// </summary>
        private void EnableLightBar()
        {
            if (KB.SupportLightbar())
            {
                this.RB_LEDMode_LightBar.Opacity = 1.0;
                this.RB_LEDMode_LightBar.IsEnabled = true;
            }
        }
        /// <summary>
        /// Sends 1 to KB.SetOverrideBootEffect when the checkbox is ticked and 0 when it is
        /// cleared.
        /// </summary>
        private void ChkKBSelectBootEffect_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)ChkKBSelectBootEffect.IsChecked)
            {
                KB.SetOverrideBootEffect(1);
            }
            else
            {
                KB.SetOverrideBootEffect(0);
            }
        }

        /// <summary>
        /// Init_UI runs before Open_UI, and both run only after the control has loaded.
        /// </summary>
        private void main_Loaded(object sender, RoutedEventArgs e)
        {
            userControl.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 0, 210));
            Init_UI();
            Open_UI();
        }
        /// <summary>
        /// In per-key static mode the black palette swatch gets a pure black border. Any exception
        /// is swallowed.
        /// </summary>
        private void RB_LEDMode_Perkey_static_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                BTN_color_plate_black.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            }
            catch
            {

            }
        }

        /// <summary>
        /// On leaving per-key static mode, the black swatch's border is taken from palette entry 9
        /// of the 10 colours read from KB. The border is used only if all three channels are
        /// non-zero. For example (255,0,0) fails the test and falls back to grey (192,192,192). If
        /// reading the palette throws, the border stays as it was.
        /// </summary>
        private void RB_LEDMode_Perkey_static_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                Color[] colors = new Color[10];
                KB.GetPalette(ref colors);
                if (colors[9].R != 0 && colors[9].G != 0 && colors[9].B != 0)
                {
                    BTN_color_plate_black.BorderBrush = new SolidColorBrush(Color.FromArgb(255, colors[9].R, colors[9].G, colors[9].B));
                }
                else
                {
                    BTN_color_plate_black.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 192, 192, 192));
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Opens the X170 light-bar mode. It hides the keyboard panels for the current KBType,
        /// swaps the brightness area in SP_BR to SP_BR_X170LB, and shows the light-bar effect
        /// canvas with the colour grid disabled. It then restores the effect and brightness
        /// controls from the state stored in X170LB.
        /// </summary>
        private void RB_LEDMode_LightBarX170_Click(object sender, RoutedEventArgs e)
        {

            switch (KBType)
            {
                case 2:
                    grid_KB_ALL.Visibility = Visibility.Hidden;
                    grid_KB_Partial.Visibility = Visibility.Hidden;
                    Canvas_KB_Effect.Visibility = Visibility.Hidden;
                    break;
                case (int)Device.Type.KB_Perkey:
                    Show_Color_KBLayout_UI(true, false);
                    Canvas_Perkey_Effect.Visibility = Visibility.Hidden;
                    break;
            }
            grid_LED_Speed.Visibility = Visibility.Visible;
            SP_BR.Children.Clear();
            SP_BR.Children.Add(this.SP_BR_X170LB);
            grid_KB_Sleep_Timer.Visibility = Visibility.Hidden;
            canvas_KB_layout.Visibility = Visibility.Hidden;
            grid_perkey_static.Visibility = Visibility.Hidden;
            GridLightBar_X170.Visibility = Visibility.Visible;
            ChkKBSelectBootEffect.Visibility = Visibility.Hidden;
            Canvas_X170LightBar_Effect.Visibility = Visibility.Visible;
            grid_color.IsEnabled = false;
            // Maps the stored X170LB.Mode to an effect button, and any unlisted mode selects the
            // Meteor button. Setting IsChecked raises that button's Checked handler when its state
            // changes, and the handler may send a command too while x170LightBar_InitStatus is
            // true.
            switch (X170LB.Mode)
            {
                case 0xb0:
                    this.RB_x170_Effect_Static.IsChecked = true;
                    Update_LightBar_UI(0xb0, X170LB.Static_R, X170LB.Static_G, X170LB.Static_B);
                    break;
                case 0xb2:
                    this.RB_x170_Effect_Breath.IsChecked = true;
                    // For breath, blink and meteor, a sub-mode of 0x00 selects the random button
                    // and sends the mode without a colour. Any other value selects custom and
                    // sends the stored RGB for that effect.
                    if (X170LB.BreathMode == 0x00)
                    {
                        RB_X170_Breath_random.IsChecked = true;
                        Update_LightBar_UI_OFF(0xb2);
                    }
                    else
                    {
                        RB_X170_Breath_custom.IsChecked = true;
                        Update_LightBar_UI(0xb2, X170LB.Breath_R, X170LB.Breath_G, X170LB.Breath_B);
                    }
                    break;
                case 0xb3:
                    this.RB_x170_Effect_Blink.IsChecked = true;
                    if (X170LB.BlinkMode == 0x00)
                    {
                        RB_X170_Blink_random.IsChecked = true;
                        Update_LightBar_UI_OFF(0xb3);
                    }
                    else
                    {
                        RB_X170_Blink_custom.IsChecked = true;
                        Update_LightBar_UI(0xb3, X170LB.Blink_R, X170LB.Blink_G, X170LB.Blink_B);
                    }
                    break;
                // For these effects only the button is checked here, and no command is sent from
                // this switch.
                case 0xb4:
                    this.RB_x170_Effect_ColorCycle.IsChecked = true;
                    break;
                case 0xb5:
                    this.RB_x170_Effect_Meteor.IsChecked = true;
                    if (X170LB.MeteorMode == 0x00)
                    {
                        RB_X170_Meteor_random.IsChecked = true;
                        Update_LightBar_UI_OFF(0xb5);
                    }
                    else
                    {
                        RB_X170_Meteor_custom.IsChecked = true;
                        Update_LightBar_UI(0xb5, X170LB.Meteor_R, X170LB.Meteor_G, X170LB.Meteor_B);
                    }
                    break;
                case 0xb6:
                    this.RB_x170_Effect_wave.IsChecked = true;
                    break;
                case 0xb7:
                    this.RB_x170_Effect_ripple.IsChecked = true;
                    break;
                case 0xb8:
                    this.RB_x170_Effect_Random.IsChecked = true;
                    break;
                default:
                    this.RB_x170_Effect_Meteor.IsChecked = true;
                    break;
            }
            UpdateSpeedUI();
            // When LED_ON is 0 the slider shows 0 whatever the stored brightness.
            // X170LB_BrightnessSlider_ValueChanged treats 0 as "light bar off".
            if (X170LB.LED_ON == 0)
            {
                X170LB_BrightnessSlider.Value = 0;
            }
            else
            {
                X170LB_BrightnessSlider.Value = X170LB.Brightness;
            }
            // The light bar uses the 9-colour picker. The 10-colour picker, the black and white
            // swatches, the free colour picker and the RGB text boxes are hidden.
            // RB_LEDMode_LightBarX170_Unchecked restores them.
            this.R_color_plate_layer.Visibility = Visibility.Hidden;
            this.BTN_color_plate_black.Visibility = Visibility.Hidden;
            this.BTN_color_plate_white.Visibility = Visibility.Hidden;
            grud_9_color_picker.Visibility = Visibility.Visible;
            grud_10_color_picker.Visibility = Visibility.Hidden;
            grid_color_picker.Visibility = Visibility.Hidden;
            grid_color_text.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Reverses RB_LEDMode_LightBarX170_Click. It puts SP_BR_KB back into SP_BR, restores the
        /// keyboard layout and the 10-colour palette controls, and refreshes the speed UI for the
        /// new mode.
        /// </summary>
        private void RB_LEDMode_LightBarX170_Unchecked(object sender, RoutedEventArgs e)
        {
            SP_BR.Children.Clear();
            SP_BR.Children.Add(this.SP_BR_KB);
            grid_KB_Sleep_Timer.Visibility = Visibility.Visible;
            if (KB.SupportOverrideBootEffect())
            {
                ChkKBSelectBootEffect.Visibility = Visibility.Visible;
            }
            GridLightBar_X170.Visibility = Visibility.Hidden;
            canvas_KB_layout.Visibility = Visibility.Visible;
            Canvas_X170LightBar_Effect.Visibility = Visibility.Hidden;
            R_color_plate_layer.Visibility = Visibility.Visible;
            BTN_color_plate_black.Visibility = Visibility.Visible;
            BTN_color_plate_white.Visibility = Visibility.Visible;
            grud_9_color_picker.Visibility = Visibility.Hidden;
            grud_10_color_picker.Visibility = Visibility.Visible;
            grid_color_picker.Visibility = Visibility.Visible;
            grid_color_text.Visibility = Visibility.Visible;
            UpdateSpeedUI();
        }

        /// <summary>
        /// Each effect-type handler returns early until x170LightBar_InitStatus is true, so
        /// checking buttons during set-up sends nothing to the device.
        /// </summary>
        private void RB_x170_Effect_Static_Checked(object sender, RoutedEventArgs e)
        {
            if (x170LightBar_InitStatus == false) return;
            Update_LightBar_UI(0xb0, X170LB.Static_R, X170LB.Static_G, X170LB.Static_B);
        }

        /// <summary>
        /// Repeats the breath branch of the switch in RB_LEDMode_LightBarX170_Click, choosing
        /// random or custom from X170LB.BreathMode.
        /// </summary>
        private void RB_x170_Effect_Breath_Checked(object sender, RoutedEventArgs e)
        {
            if (x170LightBar_InitStatus == false) return;
            if (X170LB.BreathMode == 0x00)
            {
                RB_X170_Breath_random.IsChecked = true;
                Update_LightBar_UI_OFF(0xb2);
            }
            else
            {
                RB_X170_Breath_custom.IsChecked = true;
                Update_LightBar_UI(0xb2, X170LB.Breath_R, X170LB.Breath_G, X170LB.Breath_B);
            }
        }

        /// <summary>
        /// Same pattern as breath, driven by X170LB.BlinkMode.
        /// </summary>
        private void RB_x170_Effect_Blink_Checked(object sender, RoutedEventArgs e)
        {
            if (x170LightBar_InitStatus == false) return;
            if (X170LB.BlinkMode == 0x00)
            {
                RB_X170_Blink_random.IsChecked = true;
                Update_LightBar_UI_OFF(0xb3);
            }
            else
            {
                RB_X170_Blink_custom.IsChecked = true;
                Update_LightBar_UI(0xb3, X170LB.Blink_R, X170LB.Blink_G, X170LB.Blink_B);
            }
        }

        /// <summary>
        /// Colour cycle, wave, ripple and random effects take no custom colour. They send only the
        /// mode, and the colour grid is disabled.
        /// </summary>
        private void RB_x170_Effect_ColorCycle_Checked(object sender, RoutedEventArgs e)
        {
            if (x170LightBar_InitStatus == false) return;
            Update_LightBar_UI_OFF(0xb4);
        }

        /// <summary>
        /// Same pattern as breath, driven by X170LB.MeteorMode.
        /// </summary>
        private void RB_x170_Effect_Meteor_Checked(object sender, RoutedEventArgs e)
        {
            if (x170LightBar_InitStatus == false) return;
            if (X170LB.MeteorMode == 0x00)
            {
                RB_X170_Meteor_random.IsChecked = true;
                Update_LightBar_UI_OFF(0xb5);
            }
            else
            {
                RB_X170_Meteor_custom.IsChecked = true;
                Update_LightBar_UI(0xb5, X170LB.Meteor_R, X170LB.Meteor_G, X170LB.Meteor_B);
            }
        }

        private void RB_x170_Effect_wave_Checked(object sender, RoutedEventArgs e)
        {
            if (x170LightBar_InitStatus == false) return;
            Update_LightBar_UI_OFF(0xb6);
        }

        private void RB_x170_Effect_ripple_Checked(object sender, RoutedEventArgs e)
        {
            if (x170LightBar_InitStatus == false) return;
            Update_LightBar_UI_OFF(0xb7);
        }

        private void RB_x170_Effect_Random_Checked(object sender, RoutedEventArgs e)
        {
            if (x170LightBar_InitStatus == false) return;
            Update_LightBar_UI_OFF(0xb8);
        }

        /// <summary>
        /// The custom and random sub-mode handlers have no x170LightBar_InitStatus guard, so they
        /// send their command whenever the button becomes checked.
        /// </summary>
        private void RB_X170_Breath_custom_Checked(object sender, RoutedEventArgs e)
        {
            Update_LightBar_UI(0xb2, X170LB.Breath_R, X170LB.Breath_G, X170LB.Breath_B);
        }

        private void RB_X170_Breath_random_Checked(object sender, RoutedEventArgs e)
        {
            Update_LightBar_UI_OFF(0xb2);
        }

        private void RB_X170_Blink_custom_Checked(object sender, RoutedEventArgs e)
        {
            Update_LightBar_UI(0xb3, X170LB.Blink_R, X170LB.Blink_G, X170LB.Blink_B);
        }

        private void RB_X170_Blink_random_Checked(object sender, RoutedEventArgs e)
        {
            Update_LightBar_UI_OFF(0xb3);
        }

        private void RB_X170_Meteor_custom_Checked(object sender, RoutedEventArgs e)
        {
            Update_LightBar_UI(0xb5, X170LB.Meteor_R, X170LB.Meteor_G, X170LB.Meteor_B);
        }

        private void RB_X170_Meteor_random_Checked(object sender, RoutedEventArgs e)
        {
            Update_LightBar_UI_OFF(0xb5);
        }

        /// <summary>
        /// Slider changes are ignored until set-up has finished. The cast to byte drops the
        /// fraction, so 37.8 becomes 37.
        /// </summary>
        private void X170LB_BrightnessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (x170LightBar_InitStatus == false) return;
            byte brightness = (byte)(((System.Windows.Controls.Slider)sender).Value);
            // A value of 0 turns the light bar off, and the effect canvas is disabled and dimmed
            // to 0.3 opacity along with the colour grid.
            if (brightness == 0)
            {
                X170LB.SetLED_OFF();
                this.Canvas_X170LightBar_Effect.IsEnabled = false;
                this.Canvas_X170LightBar_Effect.Opacity = 0.3;
                grid_color.IsEnabled = false;
            }
            else
            {
                X170LB.SetBrightness(brightness);
                this.Canvas_X170LightBar_Effect.IsEnabled = true;
                this.Canvas_X170LightBar_Effect.Opacity = 1;
                // For a non-zero brightness, the colour grid is re-enabled only when the chosen
                // effect uses a colour: static, or breath, blink or meteor with custom selected.
                // Otherwise it keeps its current state.
                if ((RB_x170_Effect_Static.IsChecked == true) || (RB_x170_Effect_Meteor.IsChecked == true && RB_X170_Meteor_custom.IsChecked == true) ||
                    (RB_x170_Effect_Breath.IsChecked == true && RB_X170_Breath_custom.IsChecked == true) ||
                    (RB_x170_Effect_Blink.IsChecked == true && RB_X170_Blink_custom.IsChecked == true))
                    grid_color.IsEnabled = true;
            }
        }
        /// <summary>
        /// Used for effects that carry a colour. It enables the colour grid and refreshes the RGB
        /// text, then sends the effect command cmd with R, G and B to X170LB and fills the
        /// on-screen light-bar preview with that colour.
        /// </summary>
        private void Update_LightBar_UI(byte cmd, byte R, byte G, byte B)
        {
            grid_color.IsEnabled = true;
            UpdateRGBText();
            X170LB.Set_CustomRGB(cmd, R, G, B);
            Show_LightBar_x170.Fill = new SolidColorBrush(Color.FromRgb(R, G, B));
        }

        /// <summary>
        /// Used for effects without a custom colour. It disables the colour grid, sends only the
        /// mode command and paints the preview black.
        /// </summary>
        private void Update_LightBar_UI_OFF(byte cmd)
        {
            grid_color.IsEnabled = false;
            X170LB.Set_Mode(cmd);
            Show_LightBar_x170.Fill = new SolidColorBrush(Color.FromRgb(0, 0, 0));
        }

        /// <summary>
        /// While the mouse is over this swatch, its border colour is shown as decimal 0–255 values
        /// in the three RGB text boxes. txt_color_isKeyboardFocus is cleared first to mark that the
        /// values came from the mouse.
        /// </summary>
        private void BTN_color_plate_sky_blue1_MouseMove(object sender, MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            txt_color_red.Text = ((Color)BTN_color_plate_sky_blue1.BorderBrush.GetValue(SolidColorBrush.ColorProperty)).R.ToString();
            txt_color_green.Text = ((Color)BTN_color_plate_sky_blue1.BorderBrush.GetValue(SolidColorBrush.ColorProperty)).G.ToString();
            txt_color_blue.Text = ((Color)BTN_color_plate_sky_blue1.BorderBrush.GetValue(SolidColorBrush.ColorProperty)).B.ToString();
        }

        /// <summary>
        /// Same as the sky-blue swatch, reading BTN_color_plate_bule1's border colour.
        /// </summary>
        private void BTN_color_plate_bule1_MouseMove(object sender, MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            txt_color_red.Text = ((Color)BTN_color_plate_bule1.BorderBrush.GetValue(SolidColorBrush.ColorProperty)).R.ToString();
            txt_color_green.Text = ((Color)BTN_color_plate_bule1.BorderBrush.GetValue(SolidColorBrush.ColorProperty)).G.ToString();
            txt_color_blue.Text = ((Color)BTN_color_plate_bule1.BorderBrush.GetValue(SolidColorBrush.ColorProperty)).B.ToString();
        }

        /// <summary>
        /// Same as the sky-blue swatch, reading BTN_color_plate_purple1's border colour.
        /// </summary>
        private void BTN_color_plate_purple1_MouseMove(object sender, MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            txt_color_red.Text = ((Color)BTN_color_plate_purple1.BorderBrush.GetValue(SolidColorBrush.ColorProperty)).R.ToString();
            txt_color_green.Text = ((Color)BTN_color_plate_purple1.BorderBrush.GetValue(SolidColorBrush.ColorProperty)).G.ToString();
            txt_color_blue.Text = ((Color)BTN_color_plate_purple1.BorderBrush.GetValue(SolidColorBrush.ColorProperty)).B.ToString();
        }

        /// <summary>
        /// Same as the sky-blue swatch, reading BTN_color_plate_pink1's border colour.
        /// </summary>
        private void BTN_color_plate_pink1_MouseMove(object sender, MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            txt_color_red.Text = ((Color)BTN_color_plate_pink1.BorderBrush.GetValue(SolidColorBrush.ColorProperty)).R.ToString();
            txt_color_green.Text = ((Color)BTN_color_plate_pink1.BorderBrush.GetValue(SolidColorBrush.ColorProperty)).G.ToString();
            txt_color_blue.Text = ((Color)BTN_color_plate_pink1.BorderBrush.GetValue(SolidColorBrush.ColorProperty)).B.ToString();
        }

        /// <summary>
        /// Same as the sky-blue swatch, reading BTN_color_plate_9's border colour.
        /// </summary>
        private void BTN_color_plate_9_MouseMove(object sender, MouseEventArgs e)
        {
            txt_color_isKeyboardFocus = false;
            txt_color_red.Text = ((Color)BTN_color_plate_9.BorderBrush.GetValue(SolidColorBrush.ColorProperty)).R.ToString();
            txt_color_green.Text = ((Color)BTN_color_plate_9.BorderBrush.GetValue(SolidColorBrush.ColorProperty)).G.ToString();
            txt_color_blue.Text = ((Color)BTN_color_plate_9.BorderBrush.GetValue(SolidColorBrush.ColorProperty)).B.ToString();
        }
    }
}
