/*
 * Lists four idea kinds, numbered 0 to 3 in declared order.
 */
namespace CALDAREN.Shared.Enums
{
    public enum IdeaType
    {
        MA, HC, SS, SC
    }
}
