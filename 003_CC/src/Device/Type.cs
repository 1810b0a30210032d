namespace CC.Device
{
    // The keyboard types KBModule.GetKBType reports that the LED page names (1, 2, 6 and 22 it compares as numbers).
    public enum Type
    {
        None = 0,
        KB_Perkey = 3,
    }
}
