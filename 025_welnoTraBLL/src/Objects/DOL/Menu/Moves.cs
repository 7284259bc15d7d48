using System;

namespace welnoTra.BLL.Objects.DOL.Menu
{
    /// <summary>
    /// The moves a menu entry can make. The menu names them in capitals and the add-on in
    /// mixed case, so both spellings share each value.
    /// </summary>
    [Flags]
    public enum Moves
    {
        NO = 0,
        UP = 1,
        DOWN = 2,
        LEFT = 4,
        RIGHT = 8,
        Up = UP,
        Down = DOWN,
        Left = LEFT,
        Right = RIGHT
    }
}
