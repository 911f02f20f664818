/*
 * Handles the Duplicate context-menu command on MES inspection point forms by copying the open
 * record into a new add-mode form. After the base handler runs, the current form's values are read
 * into a document object. A fresh MESInspectionPoint form is then opened, frozen and given its own
 * document object, and the chosen fields are copied across and written back to it. The source form
 * is closed only once all this succeeds. Other menu ids do nothing here.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>
    /// Runs only for forms whose type is DORBEFEN_MESInspPoint, so the Duplicate case below always
    /// reads an MES inspection point form.
    /// </summary>
    [EnableEvent("DORBEFEN_MESInspPoint")]
    internal class MESInspectionPointContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Adds no behaviour; the before-stage click goes straight to the base handler.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);

            var form = menuEvent.CurrentForm;
            try
            {
                switch (menuEvent.MenuUID)
                {
                    case "Duplicate":
                        {
                            // The source values are captured from the original form before any new
                            // form is opened.
                            IMESInspectionPoint mesInspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                            (mesInspectionPoint as UIUDOBean).LoadFromForm(form);
                            var newForm = FormDispatcher.Dispatch("MESInspectionPoint").LoadForm();
                            try
                            {
                                // Freezing stops redraws while fields are filled; the inner
                                // finally always unfreezes, even if copying throws.
                                newForm.Freeze(true);
                                // Add mode is set before the bean is loaded, so the copied data
                                // lands in a new record.
                                newForm.Mode = BoFormMode.fm_ADD_MODE;
                                IMESInspectionPoint newMESInspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                                (newMESInspectionPoint as UIUDOBean).LoadFromForm(newForm);
                                newMESInspectionPoint.Code = mesInspectionPoint.Code;
                                newMESInspectionPoint.U_Description = mesInspectionPoint.U_Description;
                                newMESInspectionPoint.U_Class = mesInspectionPoint.U_Class;
                                newMESInspectionPoint.U_Category = mesInspectionPoint.U_Category;
                                newMESInspectionPoint.U_DataType = mesInspectionPoint.U_DataType;
                                newMESInspectionPoint.U_DirectionType = mesInspectionPoint.U_DirectionType;
                                newMESInspectionPoint.U_Server = mesInspectionPoint.U_Server;
                                newMESInspectionPoint.U_Database = mesInspectionPoint.U_Database;
                                newMESInspectionPoint.U_Table = mesInspectionPoint.U_Table;
                                (newMESInspectionPoint as UIUDOBean).LoadToForm(newForm);
                                // The source form closes only after the copy has been written to
                                // the new form.
                                form.Close();
                                Memory.ReleaseComObject(form);
                            }
                            finally
                            {
                                newForm.Freeze(false);
                            }
                        }
                        break;
                }
            }
            finally
            {
                // Runs for every menu id, including when the Duplicate copy throws.
                Memory.ReleaseComObject(form);
            }
        }
    }
}
