/*
 * Calendar day kinds and the background, each with a fixed integer colour value that is used as it
 * stands.
 */
namespace CylaLia.ProcessForce.Tools.Calendars
{
    internal enum Color
    {
        Exception = 10482911,
        Holiday = 9829119,
        WorkingDay = 14803440,
        Background = 16576483,
        StandardDay = 13434879
    }
}
