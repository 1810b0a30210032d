/*
 * The keyboard's LED settings: keeps them in a 64-byte record in page 2 of the firmware application
 * settings, starting at offset 0 (the light bar's record follows at 108), and hands the record to the
 * firmware's keyboard LED function (WMI 103) after each change. Per-key keys get their colours
 * through the per-key LED library and keep them in the registry (LED\PKB). What the machine has is
 * read from the firmware: WMI 13 byte 0x0F (keyboard type) and byte 0x10 (feature bits), WMI 17
 * (custom id at 2, skin colour at 3, ten palette colours at 6, per-key default colour at 36) and
 * the WMI 122 flags kept in the registry (light bar bit 12, logo bit 18).
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media;
using Microsoft.Win32;

namespace CC
{
    public class KBModule
    {
        const int PAGE = 2, LENGTH = 64, WMI_KB_LED = 103;
        const string PKB = "Software\\ControlCenter2.0\\LED\\PKB";

        // Record layout by offset: 0 mode, 1 on/off status, 2 brightness, 3 speed, 4 sleep timer on,
        // 5-7 sleep timer in seconds, 8 per-key static status, 9 override boot effect, 10 three-part
        // status, 11 whole keyboard RGB, 14 left, 17 mid, 20 right, 23 logo, 26 light bar, then for each
        // per-key effect its status and RGB: 29 breath, 33 blink, 37 ripple (status 0-1 ripple,
        // 2-3 reactive), 41 wave, 45 scan (a second RGB at 49), 52 random, 56 snake, 60 Fn.
        const int ALL = 11, LEFT = 14, MID = 17, RIGHT = 20, LOGO = 23, LIGHTBAR = 26;
        const int BREATH = 29, BLINK = 33, RIPPLE = 37, WAVE = 41, SCAN = 45, SCAN2 = 49, RANDOM = 52, SNAKE = 56, FN = 60;

        readonly byte[] rec = new byte[LENGTH];

        public event EventHandler UpdateBrightness;
        public event EventHandler UpdateUILanguage;
        public event EventHandler CloseUI;

        [DllImport("InsydeDCHU.dll", EntryPoint = "ReadAppSettings")]
        public static extern int ReadAppSettings(int page, int offset, int length, ref byte buffer);

        [DllImport("InsydeDCHU.dll", EntryPoint = "WriteAppSettings")]
        public static extern int WriteAppSettings(int page, int offset, int length, ref byte buffer);

        [DllImport("InsydeDCHU.dll", EntryPoint = "GetDCHU_Data_Buffer")]
        public static extern int GetDCHU_Data_Buffer(int command, ref byte buffer);

        [DllImport("InsydeDCHU.dll", EntryPoint = "SetDCHU_Data")]
        public static extern int SetDCHU_Data(int command, byte[] buffer, int length);

        [DllImport("perkey_api.dll", EntryPoint = "SetLEDStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetLEDStatus(byte cmd, byte data0, byte data1, byte data2, byte data3);

        public int Mode { get { return rec[0]; } set { rec[0] = (byte)value; } }
        public int Status { get { return rec[1]; } set { rec[1] = (byte)value; } }
        public int Speed { get { return rec[3]; } set { rec[3] = (byte)value; } }
        public int SleepTimerTrigger { get { return rec[4]; } set { rec[4] = (byte)value; } }
        public int SleepTimer { get { return rec[5] | rec[6] << 8 | rec[7] << 16; } set { rec[5] = (byte)value; rec[6] = (byte)(value >> 8); rec[7] = (byte)(value >> 16); } }
        public int StaticStatus { get { return rec[8]; } set { rec[8] = (byte)value; } }
        public int OverrideBootEffect { get { return rec[9]; } }

        static byte[] Wmi(int command)
        {
            byte[] data = new byte[256];
            GetDCHU_Data_Buffer(command, ref data[0]);
            return data;
        }

        static Color Rgb(byte[] data, int at)
        {
            return Color.FromRgb(data[at], data[at + 1], data[at + 2]);
        }

        void Put(int at, Color c)
        {
            rec[at] = c.R;
            rec[at + 1] = c.G;
            rec[at + 2] = c.B;
        }

        void Save()
        {
            WriteAppSettings(PAGE, 0, LENGTH, ref rec[0]);
            SetDCHU_Data(WMI_KB_LED, rec, LENGTH);
        }

        public int GetKBType() { return Wmi(13)[0x0F] & 0xF; }
        public int CustomID() { return Wmi(17)[2]; }
        public Color CustomMainSkin() { return Rgb(Wmi(17), 3); }

        public void GetPalette(ref Color[] palette)
        {
            byte[] data = Wmi(17);
            for (int i = 0; i < palette.Length && i < 10; i++)
                palette[i] = Rgb(data, 6 + i * 3);
        }

        bool Feature(int bit) { return (Wmi(13)[0x10] >> bit & 1) == 1; }
        public bool SupportPerkeyNewEffect() { return Feature(0); }
        public bool SupportWhiteKB6Level() { return Feature(1); }
        public bool SupportPerkeyCustomStatic() { return Feature(2); }
        public bool SupportOverrideBootEffect() { return Feature(3); }
        public bool SupportLightbar_x170() { return Feature(4); }
        public bool IsCustom3ColKB() { return Feature(5); }
        public bool SupportLightbar() { return (Global.RW_REG.WMI_122() >> 12 & 1) == 1; }
        public bool SupportLogo() { return (Global.RW_REG.WMI_122() >> 18 & 1) == 1; }

        // The version the control center app wrote at page 0, offsets 4-7.
        public string GetCurrentAppVersion()
        {
            byte[] v = new byte[4];
            ReadAppSettings(0, 4, 4, ref v[0]);
            return string.Join(".", v);
        }

        // A first run stores the defaults: on, brightness 2, speed 2, sleep timer off at 30 s, white
        // colours with every effect on random colours.
        public void FirstRun()
        {
            Array.Clear(rec, 0, LENGTH);
            Status = 1;
            rec[2] = 2;
            Speed = 2;
            SleepTimer = 30;
            for (int at = ALL; at < BREATH; at += 3) Put(at, Colors.White);
            foreach (int at in new[] { BREATH, BLINK, RIPPLE, WAVE, SCAN, RANDOM, SNAKE, FN }) Put(at + 1, Colors.White);
            Put(SCAN2, Colors.White);
            Save();
        }

        // Loads the stored settings and sends them to the keyboard.
        public void Init()
        {
            ReadAppSettings(PAGE, 0, LENGTH, ref rec[0]);
            SetDCHU_Data(WMI_KB_LED, rec, LENGTH);
        }

        public void Closing() { Save(); }

        public void WriteLog(string log, string source)
        {
            CPUOC_Background.DebugLog.WriteDbgLog2Outlog(source + ", " + log);
        }

        public int GetBrightness() { return rec[2]; }

        public void SetBrightnessLevel(int level)
        {
            rec[2] = (byte)level;
            Save();
        }

        // The brightness and status the keyboard has now (a hotkey may have changed them).
        public int UpdateCurrentBrightness()
        {
            ReadAppSettings(PAGE, 2, 1, ref rec[2]);
            return rec[2];
        }

        public void UpdateCurrentStatus() { ReadAppSettings(PAGE, 1, 1, ref rec[1]); }

        public void SetStatus() { Save(); }
        public void SetMode() { Save(); }

        public void SetRGB3ParStatusOn()
        {
            rec[10] = 1;
            Save();
        }

        public void SetOverrideBootEffect(int value)
        {
            rec[9] = (byte)value;
            Save();
        }

        public void SetSleepTimerTrigger(int seconds)
        {
            SleepTimerTrigger = 1;
            SleepTimer = seconds;
            Save();
        }

        public void SetSleepTimerTriggerOff()
        {
            SleepTimerTrigger = 0;
            Save();
        }

        public Color GetRGBAllColor() { return Rgb(rec, ALL); }
        public Color GetRGBLeftColor() { return Rgb(rec, LEFT); }
        public Color GetRGBMidColor() { return Rgb(rec, MID); }
        public Color GetRGBRightColor() { return Rgb(rec, RIGHT); }
        public Color GetRGBLogoColor() { return Rgb(rec, LOGO); }
        public Color GetRGBLightBarColor() { return Rgb(rec, LIGHTBAR); }
        public void SetRGBAllColor(Color c) { Put(ALL, c); }
        public void SetRGBLeftColor(Color c) { Put(LEFT, c); }
        public void SetRGBMidColor(Color c) { Put(MID, c); }
        public void SetRGBRightColor(Color c) { Put(RIGHT, c); }
        public void SetRGBLogoColor(Color c) { Put(LOGO, c); }
        public void SetRGBLightBarColor(Color c) { Put(LIGHTBAR, c); }

        public int GetPerkeyBreathStatus() { return rec[BREATH]; }
        public int GetPerkeyBlinkStatus() { return rec[BLINK]; }
        public int GetPerkeyRippleStatus() { return rec[RIPPLE]; }
        public int GetPerkeyWaveStatus() { return rec[WAVE]; }
        public int GetPerkeyScanStatus() { return rec[SCAN]; }
        public int GetPerkeyRandomStatus() { return rec[RANDOM]; }
        public int GetPerkeySnakeStatus() { return rec[SNAKE]; }
        public Color GetPerkeyBreathColor() { return Rgb(rec, BREATH + 1); }
        public Color GetPerkeyBlinkColor() { return Rgb(rec, BLINK + 1); }
        public Color GetPerkeyRippleColor() { return Rgb(rec, RIPPLE + 1); }
        public Color GetPerkeyWaveColor() { return Rgb(rec, WAVE + 1); }
        public Color GetPerkeyScanColor1() { return Rgb(rec, SCAN + 1); }
        public Color GetPerkeyScanColor2() { return Rgb(rec, SCAN2); }
        public Color GetPerkeyRandomColor() { return Rgb(rec, RANDOM + 1); }
        public Color GetPerkeySnakeColor() { return Rgb(rec, SNAKE + 1); }
        public Color GetPerkeyFnColor() { return Rgb(rec, FN + 1); }

        // An effect's status: 0 random colours, else its own colour (wave and snake also carry the
        // direction: wave 0-7, snake 0-3, plus 8 or 4 with the colour).
        void Effect(int at, int status)
        {
            rec[at] = (byte)status;
            Save();
        }

        void Effect(int at, int status, Color c)
        {
            Put(at + 1, c);
            Effect(at, status);
        }

        public void SetPerkeyBreathRandomMode() { Effect(BREATH, 0); }
        public void SetPerkeyBreathColorMode() { Effect(BREATH, 1); }
        public void SetPerkeyBreathColorMode(Color c) { Effect(BREATH, 1, c); }
        public void SetPerkeyBlinkRandomMode() { Effect(BLINK, 0); }
        public void SetPerkeyBlinkColorMode() { Effect(BLINK, 1); }
        public void SetPerkeyBlinkColorMode(Color c) { Effect(BLINK, 1, c); }
        public void SetPerkeyRippleRandomMode() { Effect(RIPPLE, 0); }
        public void SetPerkeyRippleColorMode(Color c) { Effect(RIPPLE, 1, c); }
        public void SetPerkeyFIAORandomMode() { Effect(RIPPLE, 2); }
        public void SetPerkeyFIAOColorMode(Color c) { Effect(RIPPLE, 3, c); }
        public void SetPerkeyWaveMode() { Save(); }
        public void SetPerkeyWaveDefaultMode(int dir) { Effect(WAVE, dir); }
        public void SetPerkeyWaveColorMode(int dir) { Effect(WAVE, dir); }
        public void SetPerkeyWaveColorMode(int dir, Color c) { Effect(WAVE, dir, c); }
        public void SetPerkeySnakeMode() { Save(); }
        public void SetPerkeySnakeRandomMode(int dir) { Effect(SNAKE, dir); }
        public void SetPerkeySnakeColorMode(int dir) { Effect(SNAKE, dir); }
        public void SetPerkeySnakeColorMode(int dir, Color c) { Effect(SNAKE, dir, c); }
        public void SetPerkeyScanMode() { Save(); }
        public void SetPerkeyScanRandomMode() { Effect(SCAN, 0); }
        public void SetPerkeyScanColorMode() { Effect(SCAN, 1); }

        public void SetPerkeyScanColorMode(Color c1, Color c2)
        {
            Put(SCAN2, c2);
            Effect(SCAN, 1, c1);
        }

        public void SetPerkeyRandomMode() { Save(); }
        public void SetPerkeyRandomRandomMode() { Effect(RANDOM, 0); }
        public void SetPerkeyRandomColorMode() { Effect(RANDOM, 1); }
        public void SetPerkeyRandomColorMode(Color c) { Effect(RANDOM, 1, c); }
        public void SetPerkeyFnColorMode(Color c) { Effect(FN, 1, c); }

        // Per-key static colours: a key's code is its row (top three bits) and column (low five bits).
        public Color PerkeyCustomDefaultStaticColor()
        {
            return SupportPerkeyCustomStatic() ? Rgb(Wmi(17), 36) : Colors.White;
        }

        public Color GetPerkeyStaticColor(int row, int column)
        {
            using (RegistryKey pkb = Registry.CurrentUser.OpenSubKey(PKB))
            {
                object c = pkb?.GetValue(((row << 5) | column).ToString("x2"));
                if (c == null) return PerkeyCustomDefaultStaticColor();
                int rgb = (int)c;
                return Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
            }
        }

        public void SetPerkeyStaticColor(byte key, Color c) { SetLEDStatus(1, key, c.R, c.G, c.B); }

        public void SetPerkeyStaticColorOnlyReg(byte key, Color c)
        {
            using (RegistryKey pkb = Registry.CurrentUser.CreateSubKey(PKB))
                pkb.SetValue(key.ToString("x2"), c.R << 16 | c.G << 8 | c.B, RegistryValueKind.DWord);
        }

        public void SetPerkeyStaticColorWithReg(byte key, Color c)
        {
            SetPerkeyStaticColor(key, c);
            SetPerkeyStaticColorOnlyReg(key, c);
        }

        public void PerkeyClearColor()
        {
            for (int key = 0; key < 256; key++) SetPerkeyStaticColor((byte)key, Colors.Black);
        }

        // Forgets the stored key colours, so every key is the default colour again.
        public void PerkeyStaticDefault()
        {
            Registry.CurrentUser.DeleteSubKeyTree(PKB, false);
            Color c = PerkeyCustomDefaultStaticColor();
            for (int key = 0; key < 256; key++) SetPerkeyStaticColor((byte)key, c);
        }
    }
}
