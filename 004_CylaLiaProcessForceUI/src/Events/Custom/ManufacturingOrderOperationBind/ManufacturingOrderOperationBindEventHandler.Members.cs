using System;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    internal partial class ManufacturingOrderOperationBindEventHandler
    {
        /// <summary>Set while the combo handler fills or selects the combos itself.</summary>
        private bool internalSelection;

        /// <summary>A data table cell's value as a number.</summary>
        private static int ToInt(object value)
        {
            return Convert.ToInt32(value);
        }

        /// <summary>A data table cell's value as text.</summary>
        private static string ToString(object value)
        {
            return Convert.ToString(value);
        }
    }

    /// <summary>The order's component quantity as the operation binding handler reads it, called on the order.</summary>
    internal static class ManufacturingOrderOperationBindExtensions
    {
        public static double GetFullQuantityOfMOComponent(this IManufacturingOrder udo, string itemType, int baseLine)
        {
            return ManufacturingOrderOperationBindEventHandler.GetFullQuantityOfMOComponent(udo, itemType, baseLine);
        }
    }
}
