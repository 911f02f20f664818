/*
 * Supplies the layout key when the costed bill of materials saved report form is printed. The
 * EnableEvent attribute and HandleEvent both tie the handler to the form type DORBEFEN_CBMRep.
 * Before the key is used, a costed bill of materials document is created and filled from the open
 * form, and its DocEntry becomes the layout key.
 */
using System;
using CylaLia.BaseLayer.Authorization;
using CylaLia.Core.Database;
using SAPbouiCOM;
using CylaLia.Core.Forms;
using CylaLia.Core.Helpers;
using CylaLia.Core.Attributes;
using CylaLia.Core.ChooseFromList;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    class CostedBillOfMaterialsSavedReportEventHandler
    {
    }

    [EnableEvent("DORBEFEN_CBMRep")]
    public class CostedBillOfMaterialsSavedReportPrintEventHandler : ApplicationLayoutEvent
    {
        public override void OnBeforeLayoutKeyPressed(ref SAPbouiCOM.LayoutKeyInfo eventInfo)
        {
            try
            {
                API.Documents.Costing.CostedBillOfMaterials.ICostedBillOfMaterials costedBillOfMaterials =
                    API.Core.Factory.UdoFactoryClass.
                    CreateDocument("", API.Core.ObjectTypes.CostedBillOfMaterial);

                // BubbleEvent starts true so printing proceeds by default; only a failure while
                // loading the form or reading DocEntry sets it false.
                BubbleEvent = true;

                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(eventInfo.FormUID);
          
                try
                {
                    costedBillOfMaterials.LoadFromForm(form);
                    // The layout key is a string, so DocEntry is passed back through eventInfo as
                    // its text.
                    eventInfo.LayoutKey = costedBillOfMaterials.DocEntry.ToString();
                }
                catch (Exception)
                {
                    BubbleEvent = false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnAfterLayoutKeyPressed(ref SAPbouiCOM.LayoutKeyInfo eventInfo)
        {
        }

        public override bool HandleEvent(ref SAPbouiCOM.LayoutKeyInfo eventInfo)
        {
            try
            {
                // Same literal as in the EnableEvent attribute; the two must be changed together.
                return CylaLia.Core.Connection.ConnectionHolder.Application.Forms.
                    Item(eventInfo.FormUID).TypeEx == "DORBEFEN_CBMRep";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
