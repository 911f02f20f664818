// GetRevisions as the repeat BillOfMaterialsEventHandler.10.cs has it (the built pieces lack it; the
// item details screen's context menu calls it).
using System;
using System.Linq;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    using ItemDetails = CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails;

    partial class BillOfMaterialsEventHandler
    {
        internal static bool GetRevisions(string ItemCode, ComboBox comboBox, out string revCode)
        {
            revCode = string.Empty;
            try
            {
                // Values are added to whatever the combo box already holds; nothing here clears it
                // first, so a caller refilling the list must empty it beforehand.
                var dct = ItemDetails.GetListOfRevisonsForItem(string.Empty, ItemCode);
                foreach (var item in dct)
                    comboBox.ValidValues.Add(item.Key, item.Value);
                // An empty collection leaves revCode as an empty string and returns false.
                if (dct.Count == 0)
                    revCode = string.Empty;
                else
                {
                    // The revision picked is whatever the returned collection yields first; this
                    // code applies no sorting of its own.
                    var firstRev = dct.First();
                    revCode = firstRev.Key;
                }
                // True only when exactly one revision exists. With several revisions, revCode
                // still holds the first one but the result is false, so callers cannot read false
                // as "no revision".
                if (dct.Count == 1)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                UITools.ClearComboBox(comboBox);
            }
            return false;
        }
    }
}
