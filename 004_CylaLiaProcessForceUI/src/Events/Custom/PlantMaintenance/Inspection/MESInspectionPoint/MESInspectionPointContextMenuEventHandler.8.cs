/*
 * Duplicates an inspection point when the "Duplicate" menu command fires after the click. The
 * current form is read into one document bean, and a fresh form opens in add mode and is read into
 * a second bean. Nine fields are then copied across, written back to the new form, and the source
 * form is closed. The before-click hook does nothing.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>
    /// Handles menu commands only for forms of type DORBEFEN_MESInspPoint; other forms never reach
    /// this handler.
    /// </summary>
    [EnableEvent("DORBEFEN_MESInspPoint")]
    internal class MESInspectionPointContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The form is taken once so the outer finally releases it on every path, including
            // unmatched menu IDs.
            var form = menuEvent.CurrentForm;
            try
            {
                switch (menuEvent.MenuUID)
                {
                    case "Duplicate":
                        // Created with an empty key, this bean gets its values only from the
                        // current form through LoadFromForm.
                        IMESInspectionPoint document = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.udoMESInspectionPoint);
                        (document as UIUDOBean).LoadFromForm(form);

                        var newForm = FormDispatcher.Dispatch("MESInspectionPoint").LoadForm(null);
                        try
                        {
                            // Freezing hides the form while the fields are filled, so the user
                            // sees only the finished state.
                            newForm.Freeze(true);
                            newForm.Mode = BoFormMode.fm_ADD_MODE;
                            // Loading from the new form first means any field not copied below
                            // keeps the blank form's value when LoadToForm writes back.
                            IMESInspectionPoint newDocument = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.udoMESInspectionPoint);
                            (newDocument as UIUDOBean).LoadFromForm(newForm);
                            // Code is copied as well, so the new record starts with the source's
                            // code.
                            newDocument.Code = document.Code;
                            newDocument.U_Description = document.U_Description;
                            newDocument.U_Class = document.U_Class;
                            newDocument.U_Category = document.U_Category;
                            newDocument.U_DataType = document.U_DataType;
                            newDocument.U_DirectionType = document.U_DirectionType;
                            newDocument.U_Server = document.U_Server;
                            newDocument.U_Database = document.U_Database;
                            newDocument.U_Table = document.U_Table;
                            (newDocument as UIUDOBean).LoadToForm(newForm);
                            // The source closes only after the copy succeeds, so a failure before
                            // this line leaves it open.
                            form.Close();
                            Memory.ReleaseComObject(form);
                        }
                        finally
                        {
                            // This runs in finally so the new form is unfrozen even if copying
                            // throws.
                            newForm.Freeze(false);
                        }
                        break;
                    // Any other menu ID is ignored.
                    default:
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
