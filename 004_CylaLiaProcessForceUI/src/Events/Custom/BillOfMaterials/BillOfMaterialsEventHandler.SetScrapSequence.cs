/*
 * Gives the last scrap line of the open bill of materials a sequence number above all the others:
 * the whole document is read from the form, the highest scrap sequence is found, and the last line
 * is set 10 higher and written back, unless that line already holds the highest value.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using BillOfMaterialData = CylaLia.ProcessForce.API.Documents.BillOfMaterials.IUIBillOfMaterial;
using ObjectData = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    internal partial class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        private void SetScrapSequence(Form form)
        {
            // Any exception here is swallowed, so a failed load or write leaves no error for the
            // caller.
            try
            {
                dynamic bom = ObjectData.CreateDocument("", API.Core.ObjectTypes.pfBillOfMaterial);
                ((API.Core.UIUDOBean)bom).LoadFromForm(form: form, itemsToLoad: new[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" });

                // Because the maximum starts at zero, sequences that are all zero or negative give
                // a maximum of 0.
                int seqenceNr = 0;
                var scrapCount = bom.Scraps.Count;
                for (int i = 0; i < scrapCount; i++)
                {
                    bom.Scraps.SetCurrentLine(i);
                    if (bom.Scraps.U_Sequence > seqenceNr)
                        seqenceNr = bom.Scraps.U_Sequence;
                }

                // For sequences 10, 20, 0 the maximum is 20; the last line holds 0, so it becomes
                // 30, while 10, 20 would stay unchanged.
                bom.Scraps.SetCurrentLine(scrapCount - 1);
                if (bom.Scraps.U_Sequence != seqenceNr)
                {
                    bom.Scraps.U_Sequence = seqenceNr + 10;
                    (bom as BillOfMaterialData).LoadToFormWithoutUIOperations(form, new[] { "header", "Scraps" });
                }
            }
            catch
            {
                // ignored
            }
        }
    }
}
