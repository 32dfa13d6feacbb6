/*
 * None plus four directions, where None is 0 and so the default value.
 */
namespace Directions
{
    internal enum Direction
    {
        None,
        Up,
        Down,
        Left,
        Right,
    }
}
