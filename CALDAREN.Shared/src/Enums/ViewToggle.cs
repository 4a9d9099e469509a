/*
 * Offers two view choices, Box (0) and List (1), in order.
 */
namespace CALDAREN.Shared.Enums
{
    public enum ViewToggle
    {
        Box, List
    }
}
