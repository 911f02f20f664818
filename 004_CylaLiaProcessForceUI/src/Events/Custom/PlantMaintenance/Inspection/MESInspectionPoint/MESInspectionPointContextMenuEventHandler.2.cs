/*
 * Handles the "Duplicate" context-menu command on these forms by copying the current record into a
 * new form in add mode. The source form's values are read into one document object. A new form is
 * opened and read into a second object, selected fields are copied across, and that object is
 * written back to the new form. The new form stays frozen while this happens, and the source form
 * is then closed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>
    /// Runs only for forms of type DORBEFEN_MESInspPoint.
    /// </summary>
    [EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                switch (menuEvent.MenuUID)
                {
                    case "Duplicate":
                        // Captures the source form's values in a document object; they are copied
                        // out before the form is closed further down.
                        IMESInspectionPoint inspectionPoint = UdoFactoryClass.CreateDocument(Models.PlantMaintenance.Inspection.MESInspectionPoint.Register.Id) as dynamic;
                        (inspectionPoint as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                        // Opens a separate inspection point form that will receive the copy.
                        var formInspectionPoint = FormDispatcher.Dispatch("MESInspectionPoint").LoadForm();
                        try
                        {
                            formInspectionPoint.Freeze(true);
                            // Add mode is set before the form is read, so the object loaded on the
                            // next lines starts from the empty new-record state.
                            formInspectionPoint.Mode = BoFormMode.fm_ADD_MODE;
                            IMESInspectionPoint inspectionPointNew = UdoFactoryClass.CreateDocument(Models.PlantMaintenance.Inspection.MESInspectionPoint.Register.Id) as dynamic;
                            (inspectionPointNew as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(formInspectionPoint);
                            // Only these nine fields are copied, Code included; every other field
                            // keeps the value read from the new form.
                            inspectionPointNew.Code = inspectionPoint.Code;
                            inspectionPointNew.U_Description = inspectionPoint.U_Description;
                            inspectionPointNew.U_Class = inspectionPoint.U_Class;
                            inspectionPointNew.U_Category = inspectionPoint.U_Category;
                            inspectionPointNew.U_DataType = inspectionPoint.U_DataType;
                            inspectionPointNew.U_DirectionType = inspectionPoint.U_DirectionType;
                            inspectionPointNew.U_Server = inspectionPoint.U_Server;
                            inspectionPointNew.U_Database = inspectionPoint.U_Database;
                            inspectionPointNew.U_Table = inspectionPoint.U_Table;
                            (inspectionPointNew as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(formInspectionPoint);

                            // The source form is closed only after the new form is filled, so an
                            // exception above leaves it open.
                            form.Close();
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                        }
                        finally
                        {
                            // Unfreezing in finally keeps the new form usable even if copying
                            // throws.
                            formInspectionPoint.Freeze(false);
                        }
                        break;


                    // Any other menu command is ignored by this handler.
                    default:
                        break;
                }
            }
            finally
            {
                // Releases the COM reference to the menu's current form whatever the command or
                // outcome.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
