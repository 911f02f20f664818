/*
 * Calendar display mode, standard or mini; Standard is the zero default.
 */
namespace CylaLia.ProcessForce.Tools.CalendarManager
{
    public enum CalendarMode
    {
        Standard,
        Mini
    }
}
