/*
 * Before a print layout runs for a DORBEFEN_OBOMTech form, the handler reads that form's bill of
 * materials and passes its DocEntry as the layout key, so the layout can select the matching
 * record. If the record cannot be read from the form, the event is cancelled instead.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
    using CylaLia.ProcessForce.API.Documents.ProductionOrder;
    using SAPbouiCOM;
    /// <summary>
    /// Runs only for layout key events on forms of type DORBEFEN_OBOMTech; HandleEvent repeats the
    /// same type check at run time.
    /// </summary>
    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyPrintEventHandler : CylaLia.Core.UI.Events.ApplicationLayoutEvent
	{
        public override void OnBeforeLayoutKeyPressed(ref SAPbouiCOM.LayoutKeyInfo eventInfo)
        {
            try
            {
                var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;

                // Defaults to letting the event continue; only a failed load below turns it off.
                BubbleEvent = true;

                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(eventInfo.FormUID);

                try
                {
                    udo.LoadFromForm(form);
                    // The key is the DocEntry as text, so DocEntry 42 becomes "42".
                    eventInfo.LayoutKey = udo.DocEntry.ToString();
                }
                catch
                {
                    // Cancels the layout request, since without a DocEntry there is no key to
                    // pass.
                    BubbleEvent = false;
                    return;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing needs doing once the key has been set.
        /// </summary>
        public override void OnAfterLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
		{
		}

        /// <summary>
        /// Returning false skips this handler for any form whose TypeEx is not DORBEFEN_OBOMTech.
        /// </summary>
        public override bool HandleEvent(ref SAPbouiCOM.LayoutKeyInfo eventInfo)
        {
            return CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(eventInfo.FormUID).TypeEx == "DORBEFEN_OBOMTech";
        }
	}
}
