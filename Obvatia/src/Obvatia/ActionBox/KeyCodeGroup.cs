namespace Obvatia.ActionBox
{
    /// <summary>
    /// Starts at None = 0, the value an unset field holds.
    /// </summary>
    public enum KeyCodeGroup
    {
        None = 0,
        SpecialKey = 1,
        MathSymbol = 2,
        Alphanumeric = 3,
        SymbolKey = 4, // Here according to the UnityScript Symbol Key its only a Shift concept
        Character = 5,
        DeleteKey = 6,
        Keypad = 7,
        ArrowKey = 8,
        EditionKey = 9,
        FuntionKey = 10,
        CommandKey = 11,
        Mouse = 12, 
        AnyJoystick = 13,
        Joystick1 = 14,
        Joystick2 = 15,
        Joystick3 = 16,
        Joystick4 = 17
    }
}
