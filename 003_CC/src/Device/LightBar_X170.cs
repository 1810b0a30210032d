/*
 * Keeps the light bar's effect, speed, brightness, on/off flag and per-effect colours in fields,
 * drives the LEDs through a native library, and mirrors each change into a 19-byte record in page
 * 2 of the firmware application settings, starting at offset 108. Init must run first: it opens
 * the LED I/O and then loads the record, or seeds it from the field defaults when the record looks
 * unsaved. Each setter sends a 62-byte buffer with a command byte to the LED library, then
 * rewrites only the record bytes it changed. SetSpeed rebuilds the effect buffer from the colours
 * stored for the current mode.
 */
using System.Runtime.InteropServices;

namespace CC.Device
{
    public class LightBar_X170
    {
        /// <summary>
        /// Record layout by offset: 108 mode, 109 speed, 110 brightness, 111 LED on flag, 112-114
        /// static RGB, then for breath (115), blink (119) and meteor (123) a custom-colour flag
        /// followed by RGB.
        /// </summary>
        public byte Mode;
        public byte Speed = 1;
        public byte Brightness = 4;

        /// <summary>
        /// 1 means on; SetLED_OFF stores 0 and SetBrightness stores 1 again.
        /// </summary>
        public byte LED_ON = 1;

        public byte Static_R = 255;
        public byte Static_G;
        public byte Static_B;

        /// <summary>
        /// The custom-colour flags are 0 after Set_Mode and 1 after Set_CustomRGB; SetSpeed sends
        /// them as data[0].
        /// </summary>
        public byte BreathMode;
        public byte Breath_R = 255;
        public byte Breath_G;
        public byte Breath_B;

        public byte BlinkMode;
        public byte Blink_R = 255;
        public byte Blink_G;
        public byte Blink_B;

        public byte MeteorMode;
        public byte Meteor_R = 255;
        public byte Meteor_G;
        public byte Meteor_B;

        /// <summary>
        /// The buffer is passed as a reference to its first element, so length must not exceed the
        /// bytes left in the array from that element.
        /// </summary>
        [DllImport("InsydeDCHU.dll", EntryPoint = "ReadAppSettings")]
        public static extern int ReadAppSettings(int page, int offset, int length, ref byte buffer);

        [DllImport("InsydeDCHU.dll", EntryPoint = "WriteAppSettings")]
        public static extern int WriteAppSettings(int page, int offset, int length, ref byte buffer);

        [DllImport("LineLEDAPI.dll", EntryPoint = "InitLineLEDIo", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool InitLineLEDIo();

        [DllImport("LineLEDAPI.dll", EntryPoint = "SetLightBarData62", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetLightBarData62(byte cmd, byte[] data);

        public void FirstRun()
        {
        }

        public bool Init()
        {
            // If the LED I/O cannot be opened, the stored record is not read and the fields keep
            // their defaults.
            if (InitLineLEDIo())
            {
                ReadX170LightBarData();
                return true;
            }
            else
                return false;
        }

        public void ReadX170LightBarData()
        {
            byte[] dm = new byte[1 + 18];
            ReadAppSettings(2, 108, 19, ref dm[0]);
            Mode = dm[0];

            // A zero mode byte is treated as a never-saved record: mode becomes 0xb5 and the whole
            // record is written from the field defaults, with no command sent to the LEDs.
            if (Mode == 0)
            {
                Mode = 0xb5;
                dm[0] = Mode;
                dm[1] = Speed;
                dm[2] = Brightness;

                dm[3] = LED_ON;

                dm[4] = Static_R;
                dm[5] = Static_G;
                dm[6] = Static_B;

                dm[7] = BreathMode;
                dm[8] = Breath_R;
                dm[9] = Breath_G;
                dm[10] = Breath_B;

                dm[11] = BlinkMode;
                dm[12] = Blink_R;
                dm[13] = Blink_G;
                dm[14] = Blink_B;

                dm[15] = MeteorMode;
                dm[16] = Meteor_R;
                dm[17] = Meteor_G;
                dm[18] = Meteor_B;

                WriteAppSettings(2, 108, 19, ref dm[0]);

                return;
            }

            // Otherwise every field is loaded from the record in layout order.
            Speed = dm[1];
            Brightness = dm[2];

            LED_ON = dm[3];

            Static_R = dm[4];
            Static_G = dm[5];
            Static_B = dm[6];

            BreathMode = dm[7];
            Breath_R = dm[8];
            Breath_G = dm[9];
            Breath_B = dm[10];

            BlinkMode = dm[11];
            Blink_R = dm[12];
            Blink_G = dm[13];
            Blink_B = dm[14];

            MeteorMode = dm[15];
            Meteor_R = dm[16];
            Meteor_G = dm[17];
            Meteor_B = dm[18];
        }

        public void Set_Mode(byte cmd)
        {
            Mode = cmd;

            // data[0] = 0 asks for the effect without a custom colour; data[1] carries the speed.
            byte[] data = new byte[4 + 58];
            data[0] = 0;
            data[1] = Speed;
            SetLightBarData62(cmd, data);

            byte[] dm = new byte[3];
            dm[0] = cmd;
            dm[1] = Speed;
            dm[2] = Brightness;
            // Updates mode, speed and brightness at offsets 108-110 in one write.
            WriteAppSettings(2, 108, 3, ref dm[0]);

            byte[] dm2 = new byte[1];
            dm2[0] = 0;

            // Breath, blink and meteor clear their custom-colour flag at 115, 119 or 123, while
            // their stored RGB stays; static (0xb0) has no such flag.
            if (cmd == 0xb2)
            {
                BreathMode = 0;
                WriteAppSettings(2, 115, 1, ref dm2[0]);
            }
            else if (cmd == 0xb3)
            {
                BlinkMode = 0;
                WriteAppSettings(2, 119, 1, ref dm2[0]);
            }
            else if (cmd == 0xb5)
            {
                MeteorMode = 0;
                WriteAppSettings(2, 123, 1, ref dm2[0]);
            }
        }

        public void Set_CustomRGB(byte cmd, byte R, byte G, byte B)
        {
            Mode = cmd;

            byte[] data = new byte[4 + 58];
            // data[0] = 1 marks the colour in data[2..4] as custom.
            data[0] = 1;
            data[1] = Speed;
            data[2] = R;
            data[3] = G;
            data[4] = B;
            SetLightBarData62(cmd, data);

            byte[] dm = new byte[3];
            dm[0] = cmd;
            dm[1] = Speed;
            dm[2] = Brightness;
            WriteAppSettings(2, 108, 3, ref dm[0]);

            byte[] dm3 = new byte[4];
            dm3[0] = 1;
            dm3[1] = R;
            dm3[2] = G;
            dm3[3] = B;
            int offset = 114;

            // For static, the four bytes start at 111 with LED_ON first, so the on flag is
            // rewritten unchanged and the RGB lands at 112-114. Example: cmd 0xb3 with 0,255,0
            // writes 1,0,255,0 to 119-122.
            if (cmd == 0xb0)
            {
                offset = 111;
                dm3[0] = LED_ON;
                Static_R = R;
                Static_G = G;
                Static_B = B;
            }
            else if (cmd == 0xb2)
            {
                offset = 115;
                BreathMode = 1;
                Breath_R = R;
                Breath_G = G;
                Breath_B = B;
            }
            else if (cmd == 0xb3)
            {
                offset = 119;
                BlinkMode = 1;
                Blink_R = R;
                Blink_G = G;
                Blink_B = B;
            }
            else if (cmd == 0xb5)
            {
                offset = 123;
                MeteorMode = 1;
                Meteor_R = R;
                Meteor_G = G;
                Meteor_B = B;
            }
            WriteAppSettings(2, offset, 4, ref dm3[0]);
        }

        public void SetLED_OFF()
        {
            LED_ON = 0;

            byte[] data = new byte[4 + 58];
            // Command 0xbf is the same one SetBrightness uses with the level in data[0]; here that
            // byte is 0.
            SetLightBarData62(0xbf, data);

            byte[] dm = new byte[1];
            dm[0] = LED_ON;
            // Only the on flag at 111 changes, so the mode and colours remain for later calls.
            WriteAppSettings(2, 111, 1, ref dm[0]);
        }

        public void SetBrightness(byte level)
        {
            Brightness = level;
            byte[] data = new byte[4 + 58];
            data[0] = level;
            SetLightBarData62(0xbf, data);

            byte[] dm = new byte[1];
            dm[0] = Brightness;
            WriteAppSettings(2, 110, 1, ref dm[0]);

            // Any brightness change also stores the LEDs as on, undoing a stored SetLED_OFF.
            LED_ON = 1;
            dm[0] = LED_ON;
            WriteAppSettings(2, 111, 1, ref dm[0]);
        }

        public void SetSpeed(byte NewSpeed)
        {
            Speed = NewSpeed;

            byte[] data = new byte[4 + 58];

            // The buffer is rebuilt from the fields of the current Mode, so a speed change keeps
            // its colour. Example: Mode 0xb3, BlinkMode 1, blink colour 0,255,0 and speed 3 give
            // data 1,3,0,255,0 sent with command 0xb3. Static always sends flag 0, and an unknown
            // mode sends black.
            if (Mode == 0xb0)
            {
                data[0] = 0;
                data[1] = Speed; 
                data[2] = Static_R;
                data[3] = Static_G;
                data[4] = Static_B;
            }

            else if (Mode == 0xb2)
            {
                data[0] = BreathMode;
                data[1] = Speed;
                data[2] = Breath_R;
                data[3] = Breath_G;
                data[4] = Breath_B;
            }

            else if (Mode == 0xb3)
            {
                data[0] = BlinkMode;
                data[1] = Speed;
                data[2] = Blink_R;
                data[3] = Blink_G;
                data[4] = Blink_B;
            }

            else if (Mode == 0xb5)
            {
                data[0] = MeteorMode;
                data[1] = Speed;
                data[2] = Meteor_R;
                data[3] = Meteor_G;
                data[4] = Meteor_B;
            }
            else
            {
                data[0] = 0;
                data[1] = Speed;
                data[2] = 0;
                data[3] = 0;
                data[4] = 0;
            }

            SetLightBarData62(Mode, data);

            byte[] dm = new byte[1];
            dm[0] = Speed;
            // Only the speed byte at 109 is stored; the mode byte is left as it was.
            WriteAppSettings(2, 109, 1, ref dm[0]);
        }
    }
}
