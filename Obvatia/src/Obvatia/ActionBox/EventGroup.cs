/*
 * Five event categories, numbered 0 to 4, from Collision to Animation.
 */
namespace Obvatia.ActionBox
{
    public enum EventGroup
    {
        Collision = 0,
        Mouse = 1,
        Keyboard = 2,
        ObjectState = 3,
        Animation = 4
    }
}
