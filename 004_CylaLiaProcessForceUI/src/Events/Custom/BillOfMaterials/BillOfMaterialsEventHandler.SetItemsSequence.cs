/*
 * Gives the last Items row of a bill of materials form a sequence number above all others. It
 * loads the document from the form, takes the highest U_Sequence among the item rows, and, if the
 * last row does not already hold it, sets that row to the maximum plus 10 and writes header and
 * Items back; any exception is swallowed.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")]
    partial class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        void SetItemsSequence(SAPbouiCOM.Form form)
        {
            try
            {
                dynamic document = UdoFactoryClass.CreateDocument("", ObjectTypes.etBillOfMaterial);
                (document as UIUDOBean).LoadFromForm(form, new string[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" });
                int sequence = 0;
                int numOfRows = document.Items.Count;
                for (int i = 0; i < numOfRows; i++)
                {
                    document.Items.SetCurrentLine(i);
                    if (document.Items.U_Sequence > sequence)
                    {
                        sequence = document.Items.U_Sequence;
                    }
                }
                document.Items.SetCurrentLine(numOfRows - 1);
                // Example: sequences 10, 20, 0 give a maximum of 20, so the last row becomes 30;
                // if the last row already holds 20, nothing is changed.
                if (document.Items.U_Sequence != sequence)
                {
                    // Only header and Items are written back to the form.
                    document.Items.U_Sequence = sequence + 10;
                    (document as IUIBillOfMaterial).LoadToFormWithoutUIOperations(form, new string[] { "header", "Items" });
                }
            }
            catch { }
        }
    }
}
