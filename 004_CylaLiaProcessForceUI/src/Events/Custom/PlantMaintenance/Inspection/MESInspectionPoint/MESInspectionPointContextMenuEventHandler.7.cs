/*
 * Handles the Duplicate context-menu command for the inspection point form registered under the
 * EnableEvent key. It reads the open form into an inspection point object, opens a fresh
 * inspection point form in add mode, copies selected fields across and closes the source form.
 * Only the after-click hook does any work.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Grids;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                // Only the "Duplicate" menu UID is acted on; any other UID falls through to the
                // finally block, which just releases the form.
                switch (menuEvent.MenuUID)
                {
                    case "Duplicate":
                        // The source values are captured here because the source form is closed
                        // further down.
                        IMESInspectionPoint oldObject = (IMESInspectionPoint)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.udoMESInspectionPoint);

                        (oldObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                        SAPbouiCOM.Form targetForm = FormDispatcher.Dispatch("MESInspectionPoint").LoadForm();
                        try
                        {
                            // Freezing stops redrawing while fields are written, and the inner
                            // finally unfreezes the form even if copying throws.
                            targetForm.Freeze(true);
                            targetForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;

                            // The new object is first loaded from the blank target form, so fields
                            // not copied below keep the target form's values when LoadToForm
                            // writes it back.
                            IMESInspectionPoint newObject = (IMESInspectionPoint)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.udoMESInspectionPoint);
                            (newObject as UIUDOBean).LoadFromForm(targetForm);

                            // Code is copied too, so the new form starts with the same code as the
                            // source record.
                            newObject.Code = oldObject.Code;
                            newObject.U_Description = oldObject.U_Description;
                            newObject.U_Class = oldObject.U_Class;
                            newObject.U_Category = oldObject.U_Category;
                            newObject.U_DataType = oldObject.U_DataType;
                            newObject.U_DirectionType = oldObject.U_DirectionType;
                            newObject.U_Server = oldObject.U_Server;
                            newObject.U_Database = oldObject.U_Database;
                            newObject.U_Table = oldObject.U_Table;

                            (newObject as UIUDOBean).LoadToForm(targetForm);

                            // The source form is closed only after the copied values are on the
                            // new form.
                            form.Close();
                            Memory.ReleaseComObject(form);
                        }
                        finally
                        {
                            targetForm.Freeze(false);
                        }
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
    }
}
