/*
 * Turns the keyboard page's per-key and zone lighting controls into commands on the shared static
 * KB controller. Each effect button goes through Load_PerKey_Effet. It records the mode number,
 * reads the effect's saved sub-status back from KB to check the matching direction and colour
 * buttons, and then sends the mode with SetMode. Direction and colour-source handlers read the
 * other group's radio state, so both choices become one code, for example wave direction plus 8
 * when custom colours are on. Many paths then reapply the sleep timer, either through
 * SetSleepTimer or by re-arming KB's trigger directly.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;

namespace CC
{
	public partial class Page_LED_Device : System.Windows.Controls.UserControl, IComponentConnector, IStyleConnector
	{
		/// <summary>
		/// Selects per-key effect `mode` and rebuilds the page to match it. Modes 0 to 6 are the
		/// plain effects and 7 to 11 are the newer ones with sub-options, as the click handlers
		/// below choose them. The colour layout is hidden first, and only the custom-colour
		/// branches show it again. If a sub-status falls outside its switch, no direction or colour
		/// button is checked, but the mode is still sent.
		/// </summary>
		private void Load_PerKey_Effet(int mode)
		{
			int subStatus = 0;
			this.Show_Color_KBLayout_UI(false, false);
			KB.Mode = mode;
			// Clears the static status each time, so switching effects never keeps a static-colour
			// state.
			KB.StaticStatus = 0;
			switch (mode)
			{
			case 0:
			{
				this.RB_PerKey_Effect_wave.IsChecked = true;
				break;
			}
			case 1:
				this.RB_PerKey_Effect_Breath.IsChecked = true;
				// Sub-status 0 means random colours, and any other value means custom colours,
				// which also brings back the colour layout.
				subStatus = KB.GetPerkeyBreathStatus();
				if (subStatus == 0)
				{
					this.RB_Perkey_Breath_random.IsChecked = true;
				}
				else
				{
					this.RB_Perkey_Breath_custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
				}
				break;
			case 2:
				this.RB_PerKey_Effect_Blink.IsChecked = true;
				subStatus = KB.GetPerkeyBlinkStatus();
				if (subStatus == 0)
				{
					this.RB_Perkey_Blink_random.IsChecked = true;
				}
				else
				{
					this.RB_Perkey_Blink_custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
				}
				break;
			case 3:
			{
				this.RB_PerKey_Effect_Random.IsChecked = true;
				break;
			}
			case 4:
			{
				this.RB_PerKey_Effect_Scan.IsChecked = true;
				break;
			}
			case 5:
				this.RB_PerKey_Effect_ripple.IsChecked = true;
				// Sub-status carries two choices: 0 is ripple with random colours, 1 is ripple
				// with custom colours, 2 is reactive with random colours, and any other value
				// falls to reactive with custom colours.
				subStatus = KB.GetPerkeyRippleStatus();
				if (subStatus == 0)
				{
					this.RB_Perkey_Ripple_Ripple.IsChecked = true;
					this.RB_Perkey_Ripple_random.IsChecked = true;
				}
				else if (subStatus == 1)
				{
					this.RB_Perkey_Ripple_Ripple.IsChecked = true;
					this.RB_Perkey_Ripple_custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
				}
				else if (subStatus == 2)
				{
					this.RB_Perkey_Ripple_Reactive.IsChecked = true;
					this.RB_Perkey_Ripple_random.IsChecked = true;
				}
				else
				{
					this.RB_Perkey_Ripple_Reactive.IsChecked = true;
					this.RB_Perkey_Ripple_custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
				}
				break;
			case 6:
			{
				this.RB_PerKey_Effect_Snake.IsChecked = true;
				break;
			}
			case 7:
				this.RB_PerKey_Effect_wave.IsChecked = true;
				// Wave sub-status packs direction and colour source into one value. Values 0 to 7
				// are arrows 1 to 8 with default colours, and 8 to 15 are the same arrows with
				// custom colours. For example, 10 gives arrow 3 with custom colours, the same code
				// that RB_Wave_Custom_Click builds as 2 + 8.
				subStatus = KB.GetPerkeyWaveStatus();
				switch (subStatus)
				{
				case 0:
					this.RB_Perkey_Wave_Arrow1.IsChecked = true;
					this.RB_Wave_Default.IsChecked = true;
					break;
				case 1:
					this.RB_Perkey_Wave_Arrow2.IsChecked = true;
					this.RB_Wave_Default.IsChecked = true;
					break;
				case 2:
					this.RB_Perkey_Wave_Arrow3.IsChecked = true;
					this.RB_Wave_Default.IsChecked = true;
					break;
				case 3:
					this.RB_Perkey_Wave_Arrow4.IsChecked = true;
					this.RB_Wave_Default.IsChecked = true;
					break;
				case 4:
					this.RB_Perkey_Wave_Arrow5.IsChecked = true;
					this.RB_Wave_Default.IsChecked = true;
					break;
				case 5:
					this.RB_Perkey_Wave_Arrow6.IsChecked = true;
					this.RB_Wave_Default.IsChecked = true;
					break;
				case 6:
					this.RB_Perkey_Wave_Arrow7.IsChecked = true;
					this.RB_Wave_Default.IsChecked = true;
					break;
				case 7:
					this.RB_Perkey_Wave_Arrow8.IsChecked = true;
					this.RB_Wave_Default.IsChecked = true;
					break;
				case 8:
					this.RB_Perkey_Wave_Arrow1.IsChecked = true;
					this.RB_Wave_Custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
					break;
				case 9:
					this.RB_Perkey_Wave_Arrow2.IsChecked = true;
					this.RB_Wave_Custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
					break;
				case 10:
					this.RB_Perkey_Wave_Arrow3.IsChecked = true;
					this.RB_Wave_Custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
					break;
				case 11:
					this.RB_Perkey_Wave_Arrow4.IsChecked = true;
					this.RB_Wave_Custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
					break;
				case 12:
					this.RB_Perkey_Wave_Arrow5.IsChecked = true;
					this.RB_Wave_Custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
					break;
				case 13:
					this.RB_Perkey_Wave_Arrow6.IsChecked = true;
					this.RB_Wave_Custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
					break;
				case 14:
					this.RB_Perkey_Wave_Arrow7.IsChecked = true;
					this.RB_Wave_Custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
					break;
				case 15:
					this.RB_Perkey_Wave_Arrow8.IsChecked = true;
					this.RB_Wave_Custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
					break;
				}
				break;
			case 8:
				this.RB_PerKey_Effect_Scan.IsChecked = true;
				// In custom scan mode, colour slot 1 is selected, so the RGB fields have a defined
				// slot to refer to.
				subStatus = KB.GetPerkeyScanStatus();
				if (subStatus == 0)
				{
					this.RB_Perkey_Scan_Random.IsChecked = true;
				}
				else
				{
					this.RB_Perkey_Scan_Custom.IsChecked = true;
					this.RB_Perkey_Scan_Color1.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
				}
				break;
			case 9:
				this.RB_PerKey_Effect_Random.IsChecked = true;
				subStatus = KB.GetPerkeyRandomStatus();
				if (subStatus == 0)
				{
					this.RB_Perkey_Random_random.IsChecked = true;
				}
				else
				{
					this.RB_Perkey_Random_custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
				}
				break;
			case 10:
				this.RB_PerKey_Effect_Snake.IsChecked = true;
				// Snake uses the same packing as wave but with four directions. Values 0 to 3 are
				// arrows 1 to 4 with random colours, and 4 to 7 are the same arrows with custom
				// colours.
				subStatus = KB.GetPerkeySnakeStatus();
				switch (subStatus)
				{
				case 0:
					this.RB_Perkey_Snake_Arrow1.IsChecked = true;
					this.RB_Snake_Random.IsChecked = true;
					break;
				case 1:
					this.RB_Perkey_Snake_Arrow2.IsChecked = true;
					this.RB_Snake_Random.IsChecked = true;
					break;
				case 2:
					this.RB_Perkey_Snake_Arrow3.IsChecked = true;
					this.RB_Snake_Random.IsChecked = true;
					break;
				case 3:
					this.RB_Perkey_Snake_Arrow4.IsChecked = true;
					this.RB_Snake_Random.IsChecked = true;
					break;
				case 4:
					this.RB_Perkey_Snake_Arrow1.IsChecked = true;
					this.RB_Snake_Custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
					break;
				case 5:
					this.RB_Perkey_Snake_Arrow2.IsChecked = true;
					this.RB_Snake_Custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
					break;
				case 6:
					this.RB_Perkey_Snake_Arrow3.IsChecked = true;
					this.RB_Snake_Custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
					break;
				case 7:
					this.RB_Perkey_Snake_Arrow4.IsChecked = true;
					this.RB_Snake_Custom.IsChecked = true;
					this.Show_Color_KBLayout_UI(true, false);
					break;
				}
				break;
			case 11:
				this.RB_PerKey_Effect_Fn.IsChecked = true;
				this.Show_Color_KBLayout_UI(true, false);
				break;
			}
			// The mode is sent only after KB.Mode and the radio states are set, so the controller
			// gets the final mode.
			KB.SetMode();
			// A trigger of 1 re-arms the sleep timer with KB.SleepTimer. Any other value switches
			// the trigger off, so the saved timer is pushed to the device again after each mode
			// change.
			if (KB.SleepTimerTrigger.Equals(1))
			{
				KB.SetSleepTimerTrigger(KB.SleepTimer);
				return;
			}
			KB.SetSleepTimerTriggerOff();
		}

		/// <summary>
		/// Hardware that reports the newer per-key effects gets mode 7, which has direction and
		/// colour sub-options and refreshes the RGB fields. Other hardware gets the plain wave mode
		/// 0 without a refresh. The Random, Scan and Snake buttons use the same split (9/3, 8/4,
		/// 10/6).
		/// </summary>
		private void RB_PerKey_Effect_wave_Click(object sender, RoutedEventArgs e)
		{
			if (KB.SupportPerkeyNewEffect())
			{
				this.Load_PerKey_Effet(7);
				this.UpdateRGBText();
				return;
			}
			this.Load_PerKey_Effet(0);
		}

		private void RB_Wave_Default_Click(object sender, RoutedEventArgs e)
		{
			this.Show_Color_KBLayout_UI(false, false);
			// If no arrow is checked, GetWaveVector returns 0, the same as arrow 1.
			int dir = this.GetWaveVector();
			KB.SetPerkeyWaveDefaultMode(dir);
			this.SetSleepTimer();
		}

		private void RB_Wave_Custom_Click(object sender, RoutedEventArgs e)
		{
			this.Show_Color_KBLayout_UI(true, false);
			// Offset 8 moves the direction into the custom-colour range. For example, arrow 5
			// gives 4 + 8 = 12, which Load_PerKey_Effet maps back to arrow 5 with custom colours.
			int dir = this.GetWaveVector() + 8;
			KB.SetPerkeyWaveColorMode(dir);
			this.SetSleepTimer();
			this.UpdateRGBText();
		}

		/// <summary>
		/// Maps the checked wave arrow to a direction from 0 to 7 by testing arrows 1 to 8 in
		/// order, so the first checked one wins. `IsChecked.Equals(true)` is false for both null
		/// and false.
		/// </summary>
		private int GetWaveVector()
		{
			int dir = 0;
			if (this.RB_Perkey_Wave_Arrow1.IsChecked.Equals(true))
			{
				dir = 0;
			}
			else if (this.RB_Perkey_Wave_Arrow2.IsChecked.Equals(true))
			{
				dir = 1;
			}
			else if (this.RB_Perkey_Wave_Arrow3.IsChecked.Equals(true))
			{
				dir = 2;
			}
			else if (this.RB_Perkey_Wave_Arrow4.IsChecked.Equals(true))
			{
				dir = 3;
			}
			else if (this.RB_Perkey_Wave_Arrow5.IsChecked.Equals(true))
			{
				dir = 4;
			}
			else if (this.RB_Perkey_Wave_Arrow6.IsChecked.Equals(true))
			{
				dir = 5;
			}
			else if (this.RB_Perkey_Wave_Arrow7.IsChecked.Equals(true))
			{
				dir = 6;
			}
			else if (this.RB_Perkey_Wave_Arrow8.IsChecked.Equals(true))
			{
				dir = 7;
			}
			return dir;
		}

		/// <summary>
		/// Shared by all eight wave arrows. The direction comes from the digit in the sender's
		/// name, tested from 1 to 8, so the first digit found decides. Each direction n (0 to 7) is
		/// sent as n + 8 when custom colours are checked, or as n in default mode otherwise. A name
		/// with none of these digits sends no mode, but the sleep timer is still reapplied.
		/// </summary>
		private void RB_Perkey_Wave_Arrow_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Controls.RadioButton rbItem = (System.Windows.Controls.RadioButton)sender;
			if (rbItem.Name.Contains("1"))
			{
				if (this.RB_Wave_Custom.IsChecked.Equals(true))
				{
					KB.SetPerkeyWaveColorMode(8);
				}
				else
				{
					KB.SetPerkeyWaveDefaultMode(0);
				}
			}
			else if (rbItem.Name.Contains("2"))
			{
				if (this.RB_Wave_Custom.IsChecked.Equals(true))
				{
					KB.SetPerkeyWaveColorMode(9);
				}
				else
				{
					KB.SetPerkeyWaveDefaultMode(1);
				}
			}
			else if (rbItem.Name.Contains("3"))
			{
				if (this.RB_Wave_Custom.IsChecked.Equals(true))
				{
					KB.SetPerkeyWaveColorMode(10);
				}
				else
				{
					KB.SetPerkeyWaveDefaultMode(2);
				}
			}
			else if (rbItem.Name.Contains("4"))
			{
				if (this.RB_Wave_Custom.IsChecked.Equals(true))
				{
					KB.SetPerkeyWaveColorMode(11);
				}
				else
				{
					KB.SetPerkeyWaveDefaultMode(3);
				}
			}
			else if (rbItem.Name.Contains("5"))
			{
				if (this.RB_Wave_Custom.IsChecked.Equals(true))
				{
					KB.SetPerkeyWaveColorMode(12);
				}
				else
				{
					KB.SetPerkeyWaveDefaultMode(4);
				}
			}
			else if (rbItem.Name.Contains("6"))
			{
				if (this.RB_Wave_Custom.IsChecked.Equals(true))
				{
					KB.SetPerkeyWaveColorMode(13);
				}
				else
				{
					KB.SetPerkeyWaveDefaultMode(5);
				}
			}
			else if (rbItem.Name.Contains("7"))
			{
				if (this.RB_Wave_Custom.IsChecked.Equals(true))
				{
					KB.SetPerkeyWaveColorMode(14);
				}
				else
				{
					KB.SetPerkeyWaveDefaultMode(6);
				}
			}
			else if (rbItem.Name.Contains("8"))
			{
				if (this.RB_Wave_Custom.IsChecked.Equals(true))
				{
					KB.SetPerkeyWaveColorMode(15);
				}
				else
				{
					KB.SetPerkeyWaveDefaultMode(7);
				}
			}
			this.SetSleepTimer();
		}

		/// <summary>
		/// Breath and ripple have no older variant, so they always load their sub-option modes (1
		/// and 5) and refresh the RGB fields.
		/// </summary>
		private void RB_PerKey_Effect_breath_Click(object sender, RoutedEventArgs e)
		{
			this.Load_PerKey_Effet(1);
			this.UpdateRGBText();
		}

		private void RB_PerKey_Effect_Blink_Click(object sender, RoutedEventArgs e)
		{
			this.Load_PerKey_Effet(2);
			this.UpdateRGBText();
		}

		private void RB_PerKey_Effect_Random_Click(object sender, RoutedEventArgs e)
		{
			if (KB.SupportPerkeyNewEffect())
			{
				this.Load_PerKey_Effet(9);
				this.UpdateRGBText();
				return;
			}
			this.Load_PerKey_Effet(3);
		}

		/// <summary>
		/// Sends random-colour mode for the Random effect and hides the colour layout, which has no
		/// use without custom colours.
		/// </summary>
		private void RB_Perkey_Random_random_Click(object sender, RoutedEventArgs e)
		{
			this.Show_Color_KBLayout_UI(false, false);
			KB.SetPerkeyRandomRandomMode();
			this.SetSleepTimer();
		}

		private void RB_Perkey_Random_custom_Click(object sender, RoutedEventArgs e)
		{
			this.Show_Color_KBLayout_UI(true, false);
			KB.SetPerkeyRandomColorMode();
			this.SetSleepTimer();
			this.UpdateRGBText();
		}

		private void RB_PerKey_Effect_Scan_Click(object sender, RoutedEventArgs e)
		{
			if (KB.SupportPerkeyNewEffect())
			{
				this.Load_PerKey_Effet(8);
				this.UpdateRGBText();
				return;
			}
			this.Load_PerKey_Effet(4);
		}

		private void RB_PerKey_Effect_ripple_Click(object sender, RoutedEventArgs e)
		{
			this.Load_PerKey_Effet(5);
			this.UpdateRGBText();
		}

		private void RB_PerKey_Effect_Snake_Click(object sender, RoutedEventArgs e)
		{
			if (KB.SupportPerkeyNewEffect())
			{
				this.Load_PerKey_Effet(10);
				this.UpdateRGBText();
				return;
			}
			this.Load_PerKey_Effet(6);
		}

		/// <summary>
		/// Reads the current snake arrow so that changing the colour source keeps the chosen
		/// direction.
		/// </summary>
		private void RB_Snake_Random_Click(object sender, RoutedEventArgs e)
		{
			this.Show_Color_KBLayout_UI(false, false);
			int dir = this.GetSnakeVector();
			KB.SetPerkeySnakeRandomMode(dir);
			this.SetSleepTimer();
		}

		private void RB_Snake_Custom_Click(object sender, RoutedEventArgs e)
		{
			this.Show_Color_KBLayout_UI(true, false);
			// Offset 4 selects the custom-colour half of the snake codes. For example, arrow 2
			// gives 1 + 4 = 5.
			int dir = this.GetSnakeVector() + 4;
			KB.SetPerkeySnakeColorMode(dir);
			this.SetSleepTimer();
			this.UpdateRGBText();
		}

		/// <summary>
		/// Maps the checked snake arrow to a direction from 0 to 3. Arrows are tested in order, and
		/// if none is checked the result is 0.
		/// </summary>
		private int GetSnakeVector()
		{
			int dir = 0;
			if (this.RB_Perkey_Snake_Arrow1.IsChecked.Equals(true))
			{
				dir = 0;
			}
			else if (this.RB_Perkey_Snake_Arrow2.IsChecked.Equals(true))
			{
				dir = 1;
			}
			else if (this.RB_Perkey_Snake_Arrow3.IsChecked.Equals(true))
			{
				dir = 2;
			}
			else if (this.RB_Perkey_Snake_Arrow4.IsChecked.Equals(true))
			{
				dir = 3;
			}
			return dir;
		}

		/// <summary>
		/// Shared by the four snake arrows. The digit in the sender's name picks direction n (0 to
		/// 3), which is sent as n + 4 when custom colours are checked, or as n in random mode
		/// otherwise.
		/// </summary>
		private void RB_Perkey_Snake_Arrow_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Controls.RadioButton rbItem = (System.Windows.Controls.RadioButton)sender;
			if (rbItem.Name.Contains("1"))
			{
				if (this.RB_Snake_Custom.IsChecked.Equals(true))
				{
					KB.SetPerkeySnakeColorMode(4);
				}
				else
				{
					KB.SetPerkeySnakeRandomMode(0);
				}
			}
			else if (rbItem.Name.Contains("2"))
			{
				if (this.RB_Snake_Custom.IsChecked.Equals(true))
				{
					KB.SetPerkeySnakeColorMode(5);
				}
				else
				{
					KB.SetPerkeySnakeRandomMode(1);
				}
			}
			else if (rbItem.Name.Contains("3"))
			{
				if (this.RB_Snake_Custom.IsChecked.Equals(true))
				{
					KB.SetPerkeySnakeColorMode(6);
				}
				else
				{
					KB.SetPerkeySnakeRandomMode(2);
				}
			}
			else if (rbItem.Name.Contains("4"))
			{
				if (this.RB_Snake_Custom.IsChecked.Equals(true))
				{
					KB.SetPerkeySnakeColorMode(7);
				}
				else
				{
					KB.SetPerkeySnakeRandomMode(3);
				}
			}
			this.SetSleepTimer();
		}

		private void RB_Perkey_Breath_random_Click(object sender, RoutedEventArgs e)
		{
			this.Show_Color_KBLayout_UI(false, false);
			this.Perkey_SetBreathRandomColor();
		}

		private void RB_Perkey_Breath_custom_Click(object sender, RoutedEventArgs e)
		{
			this.Show_Color_KBLayout_UI(true, false);
			KB.SetPerkeyBreathColorMode();
			this.SetSleepTimer();
			this.UpdateRGBText();
		}

		/// <summary>
		/// Unlike most colour-source handlers here, this one sends the mode without reapplying the
		/// sleep timer or refreshing the RGB fields.
		/// </summary>
		private void RB_Perkey_Scan_Random_Click(object sender, RoutedEventArgs e)
		{
			this.Show_Color_KBLayout_UI(false, false);
			KB.SetPerkeyScanRandomMode();
		}

		private void RB_Perkey_Scan_Custom_Click(object sender, RoutedEventArgs e)
		{
			this.Show_Color_KBLayout_UI(true, false);
			KB.SetPerkeyScanColorMode();
			this.SetSleepTimer();
			this.UpdateRGBText();
			// Selects colour slot 1 only when neither slot is checked, so a slot the user chose
			// earlier is kept. Setting IsChecked in code raises Checked, not Click, so
			// RB_Perkey_Scan_Color1_Click does not run from here.
			if (!this.RB_Perkey_Scan_Color1.IsChecked.Equals(true) && !this.RB_Perkey_Scan_Color2.IsChecked.Equals(true))
			{
				this.RB_Perkey_Scan_Color1.IsChecked = true;
			}
		}

		/// <summary>
		/// Shows the stored first scan colour in the RGB fields as decimal strings, for example R
		/// 255 becomes "255". The Color2 handler does the same for the second slot.
		/// </summary>
		private void RB_Perkey_Scan_Color1_Click(object sender, RoutedEventArgs e)
		{
			Color scanColor = KB.GetPerkeyScanColor1();
			this.SetRGBText(scanColor.R.ToString(), scanColor.G.ToString(), scanColor.B.ToString());
		}

		private void RB_Perkey_Scan_Color2_Click(object sender, RoutedEventArgs e)
		{
			Color scanColor = KB.GetPerkeyScanColor2();
			this.SetRGBText(scanColor.R.ToString(), scanColor.G.ToString(), scanColor.B.ToString());
		}

		private void RB_Perkey_Blink_random_Click(object sender, RoutedEventArgs e)
		{
			this.Show_Color_KBLayout_UI(false, false);
			this.Perkey_SetBlinkRandomColor();
		}

		private void RB_Perkey_Blink_custom_Click(object sender, RoutedEventArgs e)
		{
			this.Show_Color_KBLayout_UI(true, false);
			KB.SetPerkeyBlinkColorMode();
			this.SetSleepTimer();
			this.UpdateRGBText();
		}

		/// <summary>
		/// The ripple/reactive choice decides which random mode is sent. A null IsChecked counts as
		/// not checked, so it falls to reactive.
		/// </summary>
		private void RB_Perkey_Ripple_random_Click(object sender, RoutedEventArgs e)
		{
			this.Show_Color_KBLayout_UI(false, false);
			if (this.RB_Perkey_Ripple_Ripple.IsChecked == true)
			{
				this.Perkey_SetRipple();
				return;
			}
			this.Perkey_SetReactive();
		}

		private void RB_Perkey_Ripple_custom_Click(object sender, RoutedEventArgs e)
		{
			this.Show_Color_KBLayout_UI(true, false);
			// The colour stored on KB is sent back with the new mode, so switching to custom keeps
			// the last custom ripple colour. Each channel comes from its own GetPerkeyRippleColor
			// call.
			byte red = KB.GetPerkeyRippleColor().R;
			byte green = KB.GetPerkeyRippleColor().G;
			byte blue = KB.GetPerkeyRippleColor().B;
			if (this.RB_Perkey_Ripple_Ripple.IsChecked == true)
			{
				this.Perkey_SetRippleColor(red, green, blue);
			}
			else
			{
				this.Perkey_SetReactiveColor(red, green, blue);
			}
			this.UpdateRGBText();
		}

		/// <summary>
		/// Keeps the current colour source while switching to ripple. With custom checked, the
		/// stored ripple colour is sent again in ripple colour mode. Otherwise random ripple is
		/// sent and the colour layout is hidden.
		/// </summary>
		private void RB_Perkey_Ripple_Ripple_Click(object sender, RoutedEventArgs e)
		{
			if (this.RB_Perkey_Ripple_custom.IsChecked == true)
			{
				this.Show_Color_KBLayout_UI(true, false);
				byte red = KB.GetPerkeyRippleColor().R;
				byte green = KB.GetPerkeyRippleColor().G;
				byte blue = KB.GetPerkeyRippleColor().B;
				this.Perkey_SetRippleColor(red, green, blue);
				this.UpdateRGBText();
				return;
			}
			this.Show_Color_KBLayout_UI(false, false);
			this.Perkey_SetRipple();
		}

		/// <summary>
		/// Same as the ripple handler, but it sends the reactive modes and uses the stored ripple
		/// colour as the reactive colour.
		/// </summary>
		private void RB_Perkey_Ripple_Reactive_Click(object sender, RoutedEventArgs e)
		{
			if (this.RB_Perkey_Ripple_custom.IsChecked == true)
			{
				this.Show_Color_KBLayout_UI(true, false);
				byte red = KB.GetPerkeyRippleColor().R;
				byte green = KB.GetPerkeyRippleColor().G;
				byte blue = KB.GetPerkeyRippleColor().B;
				this.Perkey_SetReactiveColor(red, green, blue);
				this.UpdateRGBText();
				return;
			}
			this.Show_Color_KBLayout_UI(false, false);
			this.Perkey_SetReactive();
		}

		/// <summary>
		/// The Fn effect (mode 11) has no sub-status. Load_PerKey_Effet always shows the colour
		/// layout for it.
		/// </summary>
		private void RB_PerKey_Effect_Fn_Click(object sender, RoutedEventArgs e)
		{
			this.Load_PerKey_Effet(11);
			this.UpdateRGBText();
		}

		/// <summary>
		/// When the light-bar X170 option is checked, the slider value goes only to X170LB, cast to
		/// a byte, and the keyboard is left alone. Otherwise it becomes KB.Speed, is sent with
		/// SetStatus, and the sleep-timer trigger is reapplied the same way as in
		/// Load_PerKey_Effet.
		/// </summary>
		private void KbSpeedSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (this.RB_LEDMode_LightBarX170.IsChecked == true)
			{
				this.X170LB.SetSpeed((byte)((System.Windows.Controls.Slider)sender).Value);
				return;
			}
			// The double slider value is truncated, not rounded, so 3.9 becomes speed 3.
			KB.Speed = (int)((System.Windows.Controls.Slider)sender).Value;
			KB.SetStatus();
			if (KB.SleepTimerTrigger.Equals(1))
			{
				KB.SetSleepTimerTrigger(KB.SleepTimer);
				return;
			}
			KB.SetSleepTimerTriggerOff();
		}

		/// <summary>
		/// Thin wrappers below each pair one KB mode command with SetSleepTimer, so the timer is
		/// reapplied after every change they send.
		/// </summary>
		private void Perkey_SetClearAll()
		{
			KB.PerkeyClearColor();
		}

		private void Perkey_SetBreathRandomColor()
		{
			KB.SetPerkeyBreathRandomMode();
			this.SetSleepTimer();
		}

		private void Perkey_SetBreathWithColor(byte red, byte green, byte blue)
		{
			KB.SetPerkeyBreathColorMode(System.Windows.Media.Color.FromRgb(red, green, blue));
			this.SetSleepTimer();
		}

		private void Perkey_SetWave()
		{
			KB.SetPerkeyWaveMode();
			this.SetSleepTimer();
		}

		private void Perkey_SetBlinkRandomColor()
		{
			KB.SetPerkeyBlinkRandomMode();
			this.SetSleepTimer();
		}

		private void Perkey_SetBlinkWithColor(byte red, byte green, byte blue)
		{
			KB.SetPerkeyBlinkColorMode(System.Windows.Media.Color.FromRgb(red, green, blue));
			this.SetSleepTimer();
		}

		/// <summary>
		/// Sets one key's static colour with the blue channel scaled from 0–255 down to 0–200
		/// before it is sent. For example, blue 255 becomes 200 and blue 51 becomes 40. Red and
		/// green pass through unchanged, and 1 is the status passed to SetLEDStatus.
		/// </summary>
		private void Perkey_SetStaticKeyRGB(byte key, byte red, byte green, byte blue)
		{
			// Math.Round with zero digits rounds to a whole number, and a midpoint goes to the
			// even neighbour, so blue 128 gives 100.39, which rounds to 100.
			byte newBlue = (byte)Math.Round(200.0 / byte.MaxValue * blue, 0);
			SetLEDStatus(1, key, red, green, newBlue);
		}

		private void Perkey_SetRipple()
		{
			KB.SetPerkeyRippleRandomMode();
			this.SetSleepTimer();
		}

		private void Perkey_SetRippleColor(byte red, byte green, byte blue)
		{
			// An all-zero colour is replaced with full red before it is sent, so (0,0,0) becomes
			// (255,0,0). Any non-zero channel, as in (0,0,1), leaves the colour unchanged. The
			// reactive colour setter below does the same.
			if (red == 0 && green == 0 && blue == 0)
			{
				red = byte.MaxValue;
			}
			KB.SetPerkeyRippleColorMode(System.Windows.Media.Color.FromRgb(red, green, blue));
			this.SetSleepTimer();
		}

		private void Perkey_SetReactive()
		{
			KB.SetPerkeyFIAORandomMode();
			this.SetSleepTimer();
		}

		private void Perkey_SetReactiveColor(byte red, byte green, byte blue)
		{
			if (red == 0 && green == 0 && blue == 0)
			{
				red = byte.MaxValue;
			}
			KB.SetPerkeyFIAOColorMode(System.Windows.Media.Color.FromRgb(red, green, blue));
			this.SetSleepTimer();
		}

		private void Perkey_SetScan()
		{
			KB.SetPerkeyScanMode();
			this.SetSleepTimer();
		}

		private void Perkey_SetSnake()
		{
			KB.SetPerkeySnakeMode();
			this.SetSleepTimer();
		}

		private void Perkey_SetRandom()
		{
			KB.SetPerkeyRandomMode();
			this.SetSleepTimer();
		}

		/// <summary>
		/// Whole-keyboard effects set their own mode numbers: wave 4, breath 2, cycle 3, random 0,
		/// flash 7, dance 5 and tempo 6. Each one turns on the RGB three-parameter status, sends
		/// the mode, and copies the button's tooltip into the mode label. These handlers do not
		/// reapply the sleep timer.
		/// </summary>
		private void RB_KB_Effect_wave_Click(object sender, RoutedEventArgs e)
		{
			KB.Mode = 4;
			KB.SetRGB3ParStatusOn();
			KB.SetMode();
			this.T_KB_Effect_mode.Text = this.RB_KB_Effect_wave.ToolTip.ToString();
		}

		private void RB_KB_Effect_Breath_Click(object sender, RoutedEventArgs e)
		{
			KB.Mode = 2;
			KB.SetRGB3ParStatusOn();
			KB.SetMode();
			this.T_KB_Effect_mode.Text = this.RB_KB_Effect_Breath.ToolTip.ToString();
		}

		private void RB_KB_Effect_cycle_Click(object sender, RoutedEventArgs e)
		{
			KB.Mode = 3;
			KB.SetRGB3ParStatusOn();
			KB.SetMode();
			this.T_KB_Effect_mode.Text = this.RB_KB_Effect_cycle.ToolTip.ToString();
		}

		private void RB_KB_Effect_random_Click(object sender, RoutedEventArgs e)
		{
			KB.Mode = 0;
			KB.SetRGB3ParStatusOn();
			KB.SetMode();
			this.T_KB_Effect_mode.Text = this.RB_KB_Effect_random.ToolTip.ToString();
		}

		private void RB_KB_Effect_Flash_Click(object sender, RoutedEventArgs e)
		{
			KB.Mode = 7;
			KB.SetRGB3ParStatusOn();
			KB.SetMode();
			this.T_KB_Effect_mode.Text = this.RB_KB_Effect_Flash.ToolTip.ToString();
		}

		private void RB_KB_Effect_Dance_Click(object sender, RoutedEventArgs e)
		{
			KB.Mode = 5;
			KB.SetRGB3ParStatusOn();
			KB.SetMode();
			this.T_KB_Effect_mode.Text = this.RB_KB_Effect_Dance.ToolTip.ToString();
		}

		private void RB_KB_Effect_Tempo_Click(object sender, RoutedEventArgs e)
		{
			KB.Mode = 6;
			KB.SetRGB3ParStatusOn();
			KB.SetMode();
			this.T_KB_Effect_mode.Text = this.RB_KB_Effect_Tempo.ToolTip.ToString();
		}

		/// <summary>
		/// How brightness is sent depends on KBType. Types 1 and 3 send only the level. Types 2, 6
		/// and 22 also turn on the RGB status and set Status to 0 at level 0 and to 1 otherwise, so
		/// zero brightness also marks the lighting off. Other types send nothing, but
		/// UpdateGridColor still runs with the new value.
		/// </summary>
		private void KbBrightnessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			int value = (int)((System.Windows.Controls.Slider)sender).Value;
			if (this.KBType == 1)
			{
				KB.SetBrightnessLevel(value);
			}
			else if (this.KBType == 2 || this.KBType == 6 || this.KBType == 22)
			{
				if (value == 0)
				{
					KB.SetRGB3ParStatusOn();
					KB.Status = 0;
					KB.SetBrightnessLevel(value);
				}
				else
				{
					KB.SetRGB3ParStatusOn();
					KB.Status = 1;
					KB.SetBrightnessLevel(value);
				}
			}
			else if (this.KBType == (int)Device.Type.KB_Perkey)
			{
				KB.SetBrightnessLevel(value);
			}
			// Runs for every keyboard type, so the page's preview follows the slider even when no
			// level was sent.
			this.UpdateGridColor(value);
		}
	}
}
