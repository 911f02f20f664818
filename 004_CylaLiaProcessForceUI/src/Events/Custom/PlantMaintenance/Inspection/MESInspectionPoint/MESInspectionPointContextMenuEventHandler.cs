/*
 * Duplicates an MES inspection point when the "Duplicate" menu item is clicked on its form. After
 * the base handler runs, the active form's values are read into one bean, a new MESInspectionPoint
 * form is opened in add mode, a set list of fields is copied onto a second bean bound to that form
 * and written back, and then the source form is closed. The new form is frozen while it is filled
 * and unfrozen in a finally block. The active form's COM reference is released in the outer
 * finally.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using SAPbouiCOM;
using System;
using Tools = CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>
    /// Handles menu events only for forms of type DORBEFEN_MESInspPoint.
    /// </summary>
    [EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);

            // Captured before the try so that the outer finally can release it for every menu UID,
            // not only "Duplicate".
            Form oActiveForm = menuEvent.CurrentForm;

            try
            {
                if (menuEvent.MenuUID == "Duplicate")
                {
                    // This bean only serves as the source of values read from the form being
                    // duplicated.
                    IMESInspectionPoint oDuplicatedDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                    (oDuplicatedDocument as UIUDOBean).LoadFromForm(oActiveForm);

                    Form oNewForm = FormDispatcher.Dispatch("MESInspectionPoint").LoadForm(null);
                    try
                    {
                        // Freezing keeps the form from redrawing while its fields are filled.
                        oNewForm.Freeze(true);
                        // Add mode makes saving this form create a new record rather than update
                        // the source one.
                        oNewForm.Mode = BoFormMode.fm_ADD_MODE;

                        // Loading from the new form first gives this bean that form's current
                        // values, so only the fields assigned below are taken from the source.
                        IMESInspectionPoint oNewDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                        (oNewDocument as UIUDOBean).LoadFromForm(oNewForm);

                        // The code is copied as well, so the new document starts with the same
                        // code as the source.
                        oNewDocument.Code = oDuplicatedDocument.Code;
                        oNewDocument.U_Description = oDuplicatedDocument.U_Description;
                        oNewDocument.U_Class = oDuplicatedDocument.U_Class;
                        oNewDocument.U_Category = oDuplicatedDocument.U_Category;
                        oNewDocument.U_DataType = oDuplicatedDocument.U_DataType;
                        oNewDocument.U_DirectionType = oDuplicatedDocument.U_DirectionType;
                        oNewDocument.U_Server = oDuplicatedDocument.U_Server;
                        oNewDocument.U_Database = oDuplicatedDocument.U_Database;
                        oNewDocument.U_Table = oDuplicatedDocument.U_Table;

                        (oNewDocument as UIUDOBean).LoadToForm(oNewForm);

                        // The source form is closed only after the copied values have been written
                        // to the new form.
                        oActiveForm.Close();
                        Tools.Memory.ReleaseComObject(oActiveForm);
                    }
                    finally
                    {
                        oNewForm.Freeze(false);
                    }
                }
            }
            finally
            {
                Tools.Memory.ReleaseComObject(oActiveForm);
            }
        }
    }
}
