/*
 * Supplies the layout key used when a bill of materials form is printed: before the key is
 * pressed, the bill of materials is loaded from the open form and its DocEntry becomes the key.
 * HandleEvent restricts handling to forms whose TypeEx matches the attribute's form ID, and
 * nothing is done afterwards.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Common;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Menu;

using CylaLia.Core.General;
using CylaLia.Core.UI.MenuAttributes;
using CylaLia.Core;
using CylaLia.Core.Save;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")] // forms ID

    public class BillOfMaterialPrintEventHandler: CylaLia.Core.UI.Events.ApplicationLayoutEvent
    {
        
        public override void OnBeforeLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
                // A new document is created on each press and filled only from the form, so no
                // state carries between presses.
                var uiUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                BubbleEvent = true;
               var form = ConnectionHolder.Application.Forms.Item(eventInfo.FormUID);
               
                    try
                    {
                        uiUdo.LoadFromForm(form);
                        eventInfo.LayoutKey = uiUdo.DocEntry.ToString() ;
                    } catch {
                        // If loading or reading DocEntry throws, the event is not bubbled, so no
                        // unset key is passed on.
                        BubbleEvent = false;
                    }
        
                
                    
        }


        public override void OnAfterLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
           
        }


        public override bool HandleEvent(ref LayoutKeyInfo eventInfo)
        {
  
            // This string must stay identical to the EnableEvent form ID.
            return ConnectionHolder.Application.Forms.Item(eventInfo.FormUID).TypeEx == "DORBEFEN_OBOMCode";
        }

    }

}
