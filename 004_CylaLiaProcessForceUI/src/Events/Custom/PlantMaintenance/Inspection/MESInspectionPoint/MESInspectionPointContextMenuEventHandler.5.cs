/*
 * Duplicates an MES inspection point from its open form. After the Duplicate menu item runs, the
 * form's values are read into a document object and a new form is opened in add mode. A set of
 * fields is copied across and written into the new form, and then the source form is closed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.ProcessForce.UI.Forms.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>
    /// Handles context-menu clicks for the DORBEFEN_MESInspPoint form; only the "Duplicate" menu does
    /// anything, other menu IDs fall through and only release the form.
    /// </summary>
    [EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The form is taken before the try so the outer finally can release its COM reference
            // on every menu ID, even if duplication throws.
            var form = menuEvent.CurrentForm;
            try
            {
                switch (menuEvent.MenuUID)
                {
                    case "Duplicate":
                        // The source values come from what the open form currently shows, through
                        // LoadFromForm.
                        IMESInspectionPoint inspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_MESInspPoint);
                        (inspectionPoint as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        var copyForm = FormDispatcher.Dispatch("MESInspectionPoint").LoadForm(null);
                        try
                        {
                            // Freezing stops the new form redrawing while it is filled; the inner
                            // finally unfreezes it even if copying fails.
                            copyForm.Freeze(true);
                            // Add mode is set before the blank document is read from the form, so
                            // the filled-in record is saved as new.
                            copyForm.Mode = BoFormMode.fm_ADD_MODE;
                            IMESInspectionPoint newinspPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_MESInspPoint);
                            (newinspPoint as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(copyForm);
                            // Only these nine fields are carried over, Code included; other fields
                            // keep what the newly opened form held.
                            newinspPoint.Code = inspectionPoint.Code;
                            newinspPoint.U_Description = inspectionPoint.U_Description;
                            newinspPoint.U_Class = inspectionPoint.U_Class;
                            newinspPoint.U_Category = inspectionPoint.U_Category;
                            newinspPoint.U_DataType = inspectionPoint.U_DataType;
                            newinspPoint.U_DirectionType = inspectionPoint.U_DirectionType;   
                            newinspPoint.U_Server = inspectionPoint.U_Server;
                            newinspPoint.U_Database = inspectionPoint.U_Database;
                            newinspPoint.U_Table = inspectionPoint.U_Table;
                            (newinspPoint as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(copyForm);
                            // The source form closes once the copy is filled, leaving only the new
                            // form open.
                            form.Close();
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                        }
                        finally
                        {
                            copyForm.Freeze(false);
                        }
                        break;
                }

            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
