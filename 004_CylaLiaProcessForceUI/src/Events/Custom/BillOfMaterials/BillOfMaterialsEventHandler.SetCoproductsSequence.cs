/*
 * Loads the open bill of materials form into a document object and finds the highest co-product
 * sequence. The last co-product line then gets that value plus ten, unless it already holds it,
 * and only the header and co-products are written back.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Bean;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Forms.CustomSystemForms.BillOfMaterials;
using CylaLia.ProcessForce.Client.BusinessObjects.Documents;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
	partial class BillOfMaterialsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
	{
        private void SetCoproductsSequence(Form form)
        {
            // Any exception is swallowed, so a failed load or write raises no error for the
            // caller.
            try
            {
                dynamic udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ObjectTypeBillOfMaterial);
                ((UIUDOBean)udo).LoadFromForm(form, "header", "Items", "Scraps", "Phantoms", "CoProducts");
                int seq = 0;
                dynamic count = udo.CoProducts.Count;
                for (int i = 0; i < count; i++)
                {
                    udo.CoProducts.SetCurrentLine(i);
                    // Sequences at zero or below never raise the running maximum above its start
                    // of zero.
                    if (udo.CoProducts.U_Sequence > seq)
                    {
                        seq = udo.CoProducts.U_Sequence;
                    }
                }
                udo.CoProducts.SetCurrentLine(count - 1);
                // The last line is left alone when it already holds the highest value above zero.
                if (udo.CoProducts.U_Sequence != seq || seq == 0)
                {
                    // For example, for sequences 10, 20, 0 the maximum is 20 and the last line
                    // differs from it, so that line becomes 30.
                    udo.CoProducts.U_Sequence = seq + 10;
                    (udo as IUIBillOfMaterial).LoadToFormWithoutUIOperations(form, "header", "CoProducts");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
