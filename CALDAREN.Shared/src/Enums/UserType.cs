/*
 * Classifies a user as PREMIUM (0) or STANDARD (1) by order.
 */
namespace CALDAREN.Shared.Enums 
{
    public enum UserType
    {
        PREMIUM, STANDARD
    }
}
