/*
 * Ranks booking priority from Low to Urgent, plus an internal black-screen level.
 */
namespace LorvoDex.Entities
{
    public enum BookingPriority
    {
        Undefined = 0,
        Low = 1,
        Normal = 2,
        High = 3,
        Urgent = 4,
        InternalBlackScreen = 10,
    }
}
