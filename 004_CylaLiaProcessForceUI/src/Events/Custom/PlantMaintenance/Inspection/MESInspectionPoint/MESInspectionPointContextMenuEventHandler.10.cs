/*
 * Duplicates an MES inspection point when the "Duplicate" menu fires: the open form's data is read
 * into a document object, a fresh inspection point form is opened in add mode, selected fields are
 * copied across, and the source form is closed. The before-click hook is empty, so only the
 * after-click path acts, and any other menu ID falls through the switch untouched.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {

        }

        /// <summary>
        /// Runs once the menu click has been processed; the source form is taken from the event and
        /// its COM reference is released on every exit path by the outer finally.
        /// </summary>
        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            SAPbouiCOM.Form oForm;
            oForm = menuEvent.CurrentForm;
            try
            {
                string MenuUID = menuEvent.MenuUID;
                switch (MenuUID)
                {
                    case "Duplicate":
                        // The source values are captured before the new form opens, so they come
                        // from the form the user clicked on rather than the newly active one.
                        API.Documents.PlantMaintenance.Inspection.MESInspectionPoint.IMESInspectionPoint inspectionPoint = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ptMESInspectionPoint);
                        inspectionPoint.LoadFromForm(oForm);

                        SAPbouiCOM.Form newForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("MESInspectionPoint").LoadForm();
                        try
                        {
                            newForm.Freeze(true);

                            newForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;

                            // Loading from the new form first binds this document to that form's
                            // empty add-mode state, and the copied fields below then overwrite it.
                            API.Documents.PlantMaintenance.Inspection.MESInspectionPoint.IMESInspectionPoint newInspectionPoint = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ptMESInspectionPoint);
                            newInspectionPoint.LoadFromForm(newForm);

                            // Code is copied as-is, so the duplicate starts with the same code as
                            // the source until the user changes it.
                            newInspectionPoint.Code = inspectionPoint.Code;
                            newInspectionPoint.U_Description = inspectionPoint.U_Description;
                            newInspectionPoint.U_Class = inspectionPoint.U_Class;
                            newInspectionPoint.U_Category = inspectionPoint.U_Category;
                            newInspectionPoint.U_DataType = inspectionPoint.U_DataType;
                            newInspectionPoint.U_DirectionType = inspectionPoint.U_DirectionType;
                            newInspectionPoint.U_Server = inspectionPoint.U_Server;
                            newInspectionPoint.U_Database = inspectionPoint.U_Database;
                            newInspectionPoint.U_Table = inspectionPoint.U_Table;
                            // Nothing reaches the new form until this call writes the copied
                            // values back into it.
                            newInspectionPoint.LoadToForm(newForm);
                            oForm.Close();

                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                        }
                        finally
                        {
                            // Unfreezing in finally keeps the new form redrawable even if copying
                            // or closing the source throws.
                            newForm.Freeze(false);

                        }

                        break;

                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);

            }
        }
    }

}
