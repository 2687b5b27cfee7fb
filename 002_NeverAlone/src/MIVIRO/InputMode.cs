namespace MIVIRO
{
    /// <summary>
    /// The kind of input an input system accepts; Mixed accepts every kind.
    /// </summary>
    public enum InputMode
    {
        Mixed,
        KeyboardMouse,
        Gamepad,
    }
}
