/*
 * Scans a pick receipt's required items in order and returns the position of the first line whose
 * item's manage type equals the requested one, or -1 if none does.
 */
using CylaLia.Core.DI.Containers;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.QueryGeneration;
using CylaLia.Core.DI.Database.QueryGeneration.Operators;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.General;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.BL.SalesOrder;
using CylaLia.ProcessForce.Common.Enums;
using CylaLia.ProcessForce.DI.Manager.General;
using CylaLia.ProcessForce.Models.Documents.PickReceipt;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickReceiptHelper
    {
        public static int GetFirstLineNumManagedBy(IPickReceipt udo, string manageType)
        {
            // Stays -1 when the list is empty or no line matches.
            int _lineNum = -1;
            foreach (IPickReceiptRequiredItems requiredItem in udo.RequiredItems)
            {
                // Lines with no item code are skipped, not looked up.
                if (string.IsNullOrEmpty(requiredItem.U_ItemCode))
                    continue;

                // The manage type is looked up once per line until a match, and compared as an
                // exact string.
                if (CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, requiredItem.U_ItemCode) == manageType)
                {
                    // The result is the line's CurrentPos, not the loop index; break keeps the
                    // earliest match.
                    _lineNum = (requiredItem as CylaLia.ProcessForce.API.Core.ChildBeans).CurrentPos;
                    break;
                }
            }
            return _lineNum;
        }
    }
}
