namespace Mole.Controller
{
    /// <summary>
    /// The world axis a minecart travels along.
    /// </summary>
    public enum Direction { x, y, z }
}
