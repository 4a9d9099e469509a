/*
 * Defines the two alert kinds, Commentary (0) and Research (1).
 */
namespace CALDAREN.Shared.Enums
{
    public enum AlertType
    {
        Commentary,
        Research
    }
}
