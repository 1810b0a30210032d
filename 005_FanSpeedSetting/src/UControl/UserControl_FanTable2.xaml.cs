/*
 * Draws an editable four-point fan curve that maps temperature to fan duty percent, and writes the
 * two middle points back into the shared Global.fan tables. Init checks the incoming table and
 * places the points T1_point to T4_point by margin: Left is (temp - 35) * 7 and Top is duty * 3.
 * The segments R12, R23 and R34 are then sized from the margin gaps between neighbouring points.
 * Only T2 and T3 can be dragged: a left press on one of them sets its move flag, and mouse moves
 * over the R_layer overlay convert the pointer position back into temperature and duty and redraw
 * the curve. Currentfan mirrors the values on screen so that tooltips can be rebuilt when the
 * language changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FanSpeedSetting.Common;


namespace FanSpeedSetting.UControl
{
    /// <summary>
    /// UserControl_FanTable2.xaml 的互動邏輯
    /// </summary>
    public partial class UserControl_FanTable2 : UserControl
    {

        /// <summary>
        /// Runs once the control is loaded, so the generated text blocks already exist when the
        /// labels and tooltips are filled.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadMultiLang();
        }
        /// <summary>
        /// Reloads the language table and then rebuilds the four point tooltips from Currentfan, so
        /// tooltips created earlier by Init or a drag pick up the new label text.
        /// </summary>
        public void LoadMultiLang()
        {
            Global.MultiLang.Load_language();
            T_fan_Copy.Text = Global.MultiLang.Translation("_Fan");
            textBlock_Copy18.Text = Global.MultiLang.Translation("_Fan");
            T_temp_Copy1.Text = Global.MultiLang.Translation("_Temperature");
            textBlock_Copy19.Text = Global.MultiLang.Translation("_Temperature") + "(°C)";

            T1.ToolTip = T_fan_Copy.Text + " = " + Currentfan.D1.ToString() + "%" +
                "\n" + T_temp_Copy1.Text + " = " + Currentfan.T1.ToString() + " °C";
            T2.ToolTip = T_fan_Copy.Text + " = " + Currentfan.D2.ToString() + "%" +
                "\n" + T_temp_Copy1.Text + " = " + Currentfan.T2.ToString() + " °C";
            T3.ToolTip = T_fan_Copy.Text + " = " + Currentfan.D3.ToString() + "%" +
                "\n" + T_temp_Copy1.Text + " = " + Currentfan.T3.ToString() + " °C";
            T4.ToolTip = T_fan_Copy.Text + " = " + Currentfan.D4.ToString() + "%" +
                "\n" + T_temp_Copy1.Text + " = " + Currentfan.T4.ToString() + " °C";
        }

        /// <summary>
        /// Raised when a drag of T2 or T3 begins, before the move flag is set.
        /// </summary>
        public delegate void FocusHandler();
        public event FocusHandler FocusFanTableEvent;

        /// <summary>
        /// Only one of the two flags is true while a drag is active; both are cleared when a mouse
        /// move arrives with the left button released.
        /// </summary>
        bool T2_move = false;
        bool T3_move = false;
        int select_T = 0;

        /// <summary>
        /// Holds the duty and temperature of each point as last drawn; the Update_*_UI methods
        /// write its T and D members.
        /// </summary>
        FanArgs Currentfan = new FanArgs();

        public UserControl_FanTable2()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Per-point temperature (T), duty (D) and default fields; the shown code reads and writes
        /// only T1 to T4 and D1 to D4 of Currentfan.
        /// </summary>
        public struct FanArgs
        {
            public byte T1;
            public byte T2;
            public byte T3;
            public byte T4;

            public byte T2_Default;
            public byte T3_Default;

            public byte D1;
            public byte D2;
            public byte D3;
            public byte D4;

            public byte D2_Default;
            public byte D3_Default;

            public int R12;
            public int R23;
            public int R34;

            public int rpm;
            public int local;
            public int remote;
            public byte duty;
        }




        /// <summary>
        /// Takes a table from Global, and falls back to one fixed curve when either of its series
        /// is out of order or out of range.
        /// </summary>
        public void Init(Global.FanArgs FanTable)
        {
            int D1, D2, D3, D4, T1, T2, T3, T4;
            string warning = string.Empty;
            D1 = FanTable.D1;
            T1 = FanTable.T1;
            D2 = FanTable.D2;
            T2 = FanTable.T2;
            D3 = FanTable.D3;
            T3 = FanTable.T3;
            D4 = FanTable.D4;
            T4 = FanTable.T4;

            // Duties must rise strictly from above 0, and D4 may not exceed 100; for example, 30,
            // 30, 60, 100 fails because D1 equals D2.
            if (!((0 < D1) && (D1 < D2) && (D2 < D3) && (D3 < D4)) || (D4 > 100))
                warning += String.Format("The Fan{0} duty value ERROR!\n", FanTable);
            // Temperatures follow the same rule. Any single failure triggers the fallback below.
            if (!((0 < T1) && (T1 < T2) && (T2 < T3) && (T3 < T4)) || (T4 > 100))
                warning += String.Format("The Fan{0} temp value ERROR!", FanTable);

            // Both duty and temperature are replaced together, even when only one series failed,
            // and the message is shown before the points are drawn.
            if (warning != string.Empty)
            {
                warning += "\n";
                warning += "Control Center will set the legal value!";
                D1 = 50;
                D2 = 60;
                D3 = 70;
                D4 = 100;
                T1 = 40;
                T2 = 60;
                T3 = 80;
                T4 = 100;
                MessageBox.Show(warning);
            }


            // Points are drawn from T1 to T4. Each call sizes its segments from the neighbour's
            // current margin, so R12 is corrected again when T2 is placed, and so on along the
            // curve.
            Update_T1_UI(D1, T1);
            Update_T2_UI(D2, T2);
            Update_T3_UI(D3, T3);
            Update_T4_UI(D4, T4);
        }


        /// <summary>
        /// Turns a drag over R_layer into a new T2 or T3 position, keeping the dragged point
        /// between its neighbours on both axes.
        /// </summary>
        private void R_layer_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
            {
                T2_move = false;
                T3_move = false;
            }
            else
            {
                // The pointer position is floored to whole pixels before it is clamped and
                // converted.
                double w = Math.Floor(e.GetPosition(R_layer).X);
                double h = Math.Floor(e.GetPosition(R_layer).Y);
                Thickness P = new Thickness();
                P.Left = w;
                P.Top = h;

                if (T2_move)
                {
                    // The right edge stops 7 px (one degree) left of T3; a pointer at or left of
                    // T1 puts the point 7 px right of T1.
                    if (w >= T3_point.Margin.Left - 7)
                        P.Left = T3_point.Margin.Left - 7;
                    else if (w <= T1_point.Margin.Left)
                        P.Left = T1_point.Margin.Left + 7;
                    else
                        P.Left = w;

                    // Vertical limits work the same way in 3 px steps, one duty percent.
                    if (h >= T3_point.Margin.Top - 3)
                        P.Top = T3_point.Margin.Top - 3;
                    else if (h <= T1_point.Margin.Top)
                        P.Top = T1_point.Margin.Top + 3;
                    else
                        P.Top = h;

                    // Example: Left 141 gives ceil(20.14) + 35 = 56 °C; Update_T2_UI then places
                    // the point at (56 - 35) * 7 = 147, so the point snaps to the grid. Top 150
                    // gives 50 %.
                    T_temp.Text = (Math.Ceiling(P.Left / 7) + 35).ToString();
                    T_fan.Text = Math.Ceiling(P.Top / 3).ToString();
                    // The values pass through the T_temp and T_fan text boxes, which also shows
                    // them to the user while dragging.
                    Update_T2_UI(Convert.ToInt16(T_fan.Text), Convert.ToInt16(T_temp.Text));
                }

                // Same clamping as for T2, with T2 and T4 as the neighbours.
                if (T3_move)
                {
                    if (w >= T4_point.Margin.Left - 7)
                        P.Left = T4_point.Margin.Left - 7;
                    else if (w <= T2_point.Margin.Left)
                        P.Left = T2_point.Margin.Left + 7;
                    else
                        P.Left = w;

                    if (h >= T4_point.Margin.Top - 3)
                        P.Top = T4_point.Margin.Top - 3;
                    else if (h <= T2_point.Margin.Top)
                        P.Top = T2_point.Margin.Top + 3;
                    else
                        P.Top = h;

                    T_temp.Text = (Math.Ceiling(P.Left / 7) + 35).ToString();
                    T_fan.Text = Math.Ceiling(P.Top / 3).ToString();
                    Update_T3_UI(Convert.ToInt16(T_fan.Text), Convert.ToInt16(T_temp.Text));
                }
            }

        }




        /// <summary>
        /// Moving T1 only affects the segment to T2.
        /// </summary>
        private void Update_T1_UI(int Fan, int temp)
        {
            Thickness P = new Thickness();
            double w, h;
            // Both values are stored as bytes, so only the low 8 bits of anything outside 0 to 255
            // are kept.
            Currentfan.D1 = (byte)Fan;
            Currentfan.T1 = (byte)temp;

            T1.ToolTip = T_fan_Copy.Text + " = " + Fan.ToString() + "%" +
                "\n" + T_temp_Copy1.Text + " = " + temp.ToString() + " °C";

            // Example: 40 °C at 50 % gives Left 35 and Top 150.
            P.Left = (temp - 35) * 7;
            P.Top = Fan * 3;
            P.Bottom = -20;
            P.Right = -20;
            T1_point.Margin = P;

            // With T1 at (35, 150) and T2 at 60 °C and 60 % (175, 180), R12 becomes 140 wide and
            // 30 high.
            w = T2_point.Margin.Left - T1_point.Margin.Left;
            h = T2_point.Margin.Top - T1_point.Margin.Top;
            R12.Width = w;
            R12.Height = h;
        }


        /// <summary>
        /// T2 sits between two segments, so both R12 and R23 are resized after its margin changes.
        /// </summary>
        private void Update_T2_UI(int Fan, int temp)
        {
            Thickness P = new Thickness();
            double w, h;
            Currentfan.D2 = (byte)Fan;
            Currentfan.T2 = (byte)temp;

            T2.ToolTip = T_fan_Copy.Text + " = " + Fan.ToString() + "%" +
                "\n" + T_temp_Copy1.Text + " = " + temp.ToString() + " °C";

            P.Left = (temp - 35) * 7;
            P.Top = Fan * 3;
            P.Bottom = -20;
            P.Right = -20;
            T2_point.Margin = P;

            w = T2_point.Margin.Left - T1_point.Margin.Left;
            h = T2_point.Margin.Top - T1_point.Margin.Top;
            R12.Width = w;
            R12.Height = h;

            w = T3_point.Margin.Left - T2_point.Margin.Left;
            h = T3_point.Margin.Top - T2_point.Margin.Top;
            R23.Width = w;
            R23.Height = h;
        }


        /// <summary>
        /// Like Update_T2_UI, but resizes R23 and R34 around T3.
        /// </summary>
        private void Update_T3_UI(int Fan, int temp)
        {
            Thickness P = new Thickness();
            double w, h;
            Currentfan.D3 = (byte)Fan;
            Currentfan.T3 = (byte)temp;

            T3.ToolTip = T_fan_Copy.Text + " = " + Fan.ToString() + "%" +
                "\n" + T_temp_Copy1.Text + " = " + temp.ToString() + " °C";

            P.Left = (temp - 35) * 7;
            P.Top = Fan * 3;
            P.Bottom = -20;
            P.Right = -20;
            T3_point.Margin = P;

            w = T3_point.Margin.Left - T2_point.Margin.Left;
            h = T3_point.Margin.Top - T2_point.Margin.Top;
            R23.Width = w;
            R23.Height = h;

            w = T4_point.Margin.Left - T3_point.Margin.Left;
            h = T4_point.Margin.Top - T3_point.Margin.Top;
            R34.Width = w;
            R34.Height = h;
        }


        /// <summary>
        /// The last point has only R34 to resize.
        /// </summary>
        private void Update_T4_UI(int Fan, int temp)
        {
            Thickness P = new Thickness();
            double w, h;
            Currentfan.D4 = (byte)Fan;
            Currentfan.T4 = (byte)temp;

            T4.ToolTip = T_fan_Copy.Text + " = " + Fan.ToString() + "%" +
                "\n" + T_temp_Copy1.Text + " = " + temp.ToString() + " °C";

            P.Left = (temp - 35) * 7;
            P.Top = Fan * 3;
            P.Bottom = -20;
            P.Right = -20;
            T4_point.Margin = P;

            w = T4_point.Margin.Left - T3_point.Margin.Left;
            h = T4_point.Margin.Top - T3_point.Margin.Top;

            R34.Width = w;
            R34.Height = h;
        }

        /// <summary>
        /// Places both middle points first and only then resizes all three segments, so no segment
        /// is sized from a stale neighbour.
        /// </summary>
        private void Update_Default_UI(int Duty2, int Duty3, int Temp2, int Temp3)
        {
            double w, h;
            Thickness P = new Thickness();

            Currentfan.D2 = (byte)Duty2;
            Currentfan.T2 = (byte)Temp2;

            T2.ToolTip = T_fan_Copy.Text + " = " + Duty2.ToString() + "%" +
                "\n" + T_temp_Copy1.Text + " = " + Temp2.ToString() + " °C";
            P.Left = (Temp2 - 35) * 7;
            P.Top = Duty2 * 3;
            P.Bottom = -20;
            P.Right = -20;
            T2_point.Margin = P;

            Currentfan.D3 = (byte)Duty3;
            Currentfan.T3 = (byte)Temp3;

            T3.ToolTip = T_fan_Copy.Text + " = " + Duty3.ToString() + "%" +
                "\n" + T_temp_Copy1.Text + " = " + Temp3.ToString() + " °C";
            P.Left = (Temp3 - 35) * 7;
            P.Top = Duty3 * 3;
            P.Bottom = -20;
            P.Right = -20;
            T3_point.Margin = P;

            w = T2_point.Margin.Left - T1_point.Margin.Left;
            h = T2_point.Margin.Top - T1_point.Margin.Top;
            R12.Width = w;
            R12.Height = h;

            w = T3_point.Margin.Left - T2_point.Margin.Left;
            h = T3_point.Margin.Top - T2_point.Margin.Top;
            R23.Width = w;
            R23.Height = h;

            w = T4_point.Margin.Left - T3_point.Margin.Left;
            h = T4_point.Margin.Top - T3_point.Margin.Top;

            R34.Width = w;
            R34.Height = h;
        }



        /// <summary>
        /// Starts a T2 drag: clears T3's flag, highlights T2 and sets the control's Tag to "1".
        /// Save_FanTable and Set_defult_FanTable put it back to "0".
        /// </summary>
        private void T2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FocusFanTableEvent();
            T2_move = true;
            T3_move = false;
            change_select_T(2);
            this.userControl.Tag = "1";
        }

        /// <summary>
        /// Mirror of the T2 handler for T3.
        /// </summary>
        private void T3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FocusFanTableEvent();
            T2_move = false;
            T3_move = true;
            change_select_T(3);
            this.userControl.Tag = "1";
        }


        /// <summary>
        /// Resets T2 and T3 to a grey stroke of width 2, then marks the chosen one in white at
        /// width 4 and shows its values. Any argument other than 2 or 3 leaves neither point
        /// highlighted and both boxes empty.
        /// </summary>
        public void change_select_T(int T)
        {
            select_T = T;
            Color c = Color.FromArgb(255, 160, 160, 160);
            SolidColorBrush b = new SolidColorBrush(c);

            T2.Stroke = b;
            T3.Stroke = b;
            T2.StrokeThickness = 2;
            T3.StrokeThickness = 2;

            T_temp.Text = "";
            T_fan.Text = "";
            c = Color.FromArgb(255, 255, 255, 255);
            b = new SolidColorBrush(c);

            if (T == 2)
            {
                T2.Stroke = b;
                T2.StrokeThickness = 4;

                // This inverts the margin formula without Ceiling. Margins set by the Update
                // methods are whole multiples of 7 and 3, so the results come out as whole
                // numbers.
                double temp = (T2_point.Margin.Left / 7 + 35);
                T_temp.Text = temp.ToString();
                temp = (T2_point.Margin.Top / 3);
                T_fan.Text = temp.ToString();
            }
            if (T == 3)
            {
                T3.Stroke = b;
                T3.StrokeThickness = 4;

                double temp = (T3_point.Margin.Left / 7 + 35);
                T_temp.Text = temp.ToString();
                temp = (T3_point.Margin.Top / 3);
                T_fan.Text = temp.ToString();
            }
        }

        /// <summary>
        /// Draws the segments at width 6 while the control is enabled and at width 3 while it is
        /// disabled.
        /// </summary>
        private void userControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.userControl.IsEnabled)
            {
                R12.StrokeThickness = 6;
                R23.StrokeThickness = 6;
                R34.StrokeThickness = 6;
            }
            else
            {
                R12.StrokeThickness = 3;
                R23.StrokeThickness = 3;
                R34.StrokeThickness = 3;
            }
        }

        /// <summary>
        /// Converts the T2 and T3 margins back into duty and temperature and stores them in the
        /// table chosen by the index: 1 is Fan_CPU, 2 is Fan_GPU1 and 3 is Fan_GPU2. Any other
        /// index only resets Tag.
        /// </summary>
        public void Save_FanTable(int FanTableIndex)
        {
            double Duty2, Duty3, Temp2, Temp3;
            this.userControl.Tag = "0";


            // Example: a T2 margin of (147, 150) gives 56 °C and 50 %. The byte casts drop any
            // fractional part.
            Duty2 = T2_point.Margin.Top / 3;
            Temp2 = T2_point.Margin.Left / 7 + 35;
            Duty3 = T3_point.Margin.Top / 3;
            Temp3 = T3_point.Margin.Left / 7 + 35;

            if (FanTableIndex == 1)
            {
                Global.fan.Fan_CPU.D2 = (byte)Duty2;
                Global.fan.Fan_CPU.D3 = (byte)Duty3;
                Global.fan.Fan_CPU.T2 = (byte)Temp2;
                Global.fan.Fan_CPU.T3 = (byte)Temp3;
            }
            else if (FanTableIndex == 2)
            {
                Global.fan.Fan_GPU1.D2 = (byte)Duty2;
                Global.fan.Fan_GPU1.D3 = (byte)Duty3;
                Global.fan.Fan_GPU1.T2 = (byte)Temp2;
                Global.fan.Fan_GPU1.T3 = (byte)Temp3;
            }
            else if (FanTableIndex == 3)
            {
                Global.fan.Fan_GPU2.D2 = (byte)Duty2;
                Global.fan.Fan_GPU2.D3 = (byte)Duty3;
                Global.fan.Fan_GPU2.T2 = (byte)Temp2;
                Global.fan.Fan_GPU2.T3 = (byte)Temp3;
            }
        }

        /// <summary>
        /// Copies the stored defaults for the middle points into the chosen table and redraws them.
        /// T1 and T4 keep their current values. An index outside 1 to 3 only resets Tag.
        /// </summary>
        public void Set_defult_FanTable(int FanTableIndex)
        {
            this.userControl.Tag = "0";
            if (FanTableIndex == 1)
            {
                Global.fan.Fan_CPU.D2 = Global.fan.Fan_CPU.D2_Default;
                Global.fan.Fan_CPU.D3 = Global.fan.Fan_CPU.D3_Default;
                Global.fan.Fan_CPU.T2 = Global.fan.Fan_CPU.T2_Default;
                Global.fan.Fan_CPU.T3 = Global.fan.Fan_CPU.T3_Default;
                Update_Default_UI(Global.fan.Fan_CPU.D2, Global.fan.Fan_CPU.D3, Global.fan.Fan_CPU.T2, Global.fan.Fan_CPU.T3);
            }
            else if (FanTableIndex == 2)
            {
                Global.fan.Fan_GPU1.D2 = Global.fan.Fan_GPU1.D2_Default;
                Global.fan.Fan_GPU1.D3 = Global.fan.Fan_GPU1.D3_Default;
                Global.fan.Fan_GPU1.T2 = Global.fan.Fan_GPU1.T2_Default;
                Global.fan.Fan_GPU1.T3 = Global.fan.Fan_GPU1.T3_Default;
                Update_Default_UI(Global.fan.Fan_GPU1.D2, Global.fan.Fan_GPU1.D3, Global.fan.Fan_GPU1.T2, Global.fan.Fan_GPU1.T3);
            }
            else if (FanTableIndex == 3)
            {
                Global.fan.Fan_GPU2.D2 = Global.fan.Fan_GPU2.D2_Default;
                Global.fan.Fan_GPU2.D3 = Global.fan.Fan_GPU2.D3_Default;
                Global.fan.Fan_GPU2.T2 = Global.fan.Fan_GPU2.T2_Default;
                Global.fan.Fan_GPU2.T3 = Global.fan.Fan_GPU2.T3_Default;
                Update_Default_UI(Global.fan.Fan_GPU2.D2, Global.fan.Fan_GPU2.D3, Global.fan.Fan_GPU2.T2, Global.fan.Fan_GPU2.T3);
            }

        }

        /// <summary>
        /// Shows the overlay as soon as the pointer is over T2, so the overlay receives the mouse
        /// moves that drive a drag.
        /// </summary>
        private void T2_MouseEnter(object sender, MouseEventArgs e)
        {
            R_layer.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Releasing the button, on either point or on the overlay, hides R_layer again and ends
        /// its capture of movement.
        /// </summary>
        private void T2_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            R_layer.Visibility = Visibility.Hidden;
        }

        private void R_layer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            R_layer.Visibility = Visibility.Hidden;
        }

        private void T3_MouseEnter(object sender, MouseEventArgs e)
        {
            R_layer.Visibility = Visibility.Visible;
        }

        private void T3_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            R_layer.Visibility = Visibility.Hidden;
        }
    }
}
