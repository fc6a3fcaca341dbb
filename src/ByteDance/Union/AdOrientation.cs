/*
 * Two ad orientations by default numbering: Vertical 0, Horizontal 1.
 */
namespace ByteDance.Union
{
    public enum AdOrientation
    {
        Vertical,
        Horizontal
    }
}
