/*
 * A user's status, either ACTIVE (0) or INACTIVE (1), in order.
 */
namespace CALDAREN.Shared.Enums
{
    public enum UserStatus
    {
        ACTIVE, INACTIVE
    }
}
