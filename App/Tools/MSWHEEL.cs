namespace App.Tools
{
    /// <summary>
    /// Mouse events a mouse recording posts to MacroRecord, in wParam: the buttons' down and up
    /// (VETICAL is the left button, LEFT the middle one), the wheel (lParam = the wheel delta) and
    /// the side buttons (lParam 1 = back, otherwise forward).
    /// </summary>
    public enum MSWHEEL
    {
        MOUSEVETICAL_DOWN,
        MOUSEVETICAL_UP,
        MOUSERIGHT_DOWN,
        MOUSERIGHT_UP,
        MOUSELEFT_DOWN,
        MOUSELEFT_UP,
        MOUSEVETICALWHEEL,
        MOUSEBUTTON_DOWN,
        MOUSEBUTTON_UP,
    }
}
