/*
 * Names the text styles; TextStyleCollection adds one entry per name, in declaration order.
 */
namespace TelriTra.WorshipManager
{
    public enum TextStyleEnum
    {
        Shadow,
        Outline,
        Normal
    }
} 
