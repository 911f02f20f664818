// The shelf time format of the item group screen: days, then hours if any ("5d", "0d4h"), as the
// general settings screen checks it.
namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    internal static class ShelfTimeEditTextValidator
    {
        public const string Regex = @"(?<Days>(\d+))d{1}((?<Hours>(\d+))h)*";
    }
}
