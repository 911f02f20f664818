/*
 * Replaceable component kinds numbered from 1, so the default value 0 names no member.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemMassReplace
{
    public enum ComponentsReplace : int
    {
        Item = 1,
        Coproduct = 2,
        Scrap = 3
    }
}
