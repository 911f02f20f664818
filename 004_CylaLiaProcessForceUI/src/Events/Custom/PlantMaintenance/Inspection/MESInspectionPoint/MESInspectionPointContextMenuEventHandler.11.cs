/*
 * Copies an MES inspection point into a new, unsaved record when the "Duplicate" menu command runs
 * on a form. The handler reads the current form into a bean and opens a fresh form in add mode. It
 * then copies a fixed set of fields into a second bean bound to that new form and writes them back
 * to it. Finally it closes the source form. The new form is frozen while it is filled, and the
 * source form's COM reference is released once handling ends.
 */
using SAPLogManagement;

using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Forms;
using CylaLia.Core.Forms.Types;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.Forms;

using SAPbobsCOM;
using SAPbouiCOM;

using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.ProcessForce.API.Menus;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Native.DI;
using CylaLia.Core.UI.Events.ApplicationEvents.ContextMenu;
using Form = SAPbouiCOM.Form;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>
    /// The event key here is the same as the one on the matching right-click class.
    /// </summary>
    [EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is done before the menu command runs, so the click goes ahead unchanged.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                switch (menuEvent.MenuUID)
                {
                    case "Duplicate":

                        // Captures the values shown on the source form before anything else opens
                        // or changes.
                        IMESInspectionPoint current = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                        ((UIUDOBean)current).LoadFromForm(form);
                        Form f = FormDispatcher.Dispatch("MESInspectionPoint").LoadForm();
                        try
                        {
                            f.Freeze(true);
                            // Add mode makes the copied values save as a new record rather than
                            // update an existing one.
                            f.Mode = BoFormMode.fm_ADD_MODE;


                            // This bean is bound to the new form, so LoadToForm below writes into
                            // that form and not the source.
                            IMESInspectionPoint bean = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                            ((UIUDOBean)bean).LoadFromForm(f);

                            // Only these nine fields are carried over, and the code is copied as
                            // is.
                            bean.Code = current.Code;
                            bean.U_Description = current.U_Description;
                            bean.U_Class = current.U_Class;
                            bean.U_Category = current.U_Category;
                            bean.U_DataType = current.U_DataType;
                            bean.U_DirectionType = current.U_DirectionType;
                            bean.U_Server = current.U_Server;
                            bean.U_Database = current.U_Database;
                            bean.U_Table = current.U_Table;

                            ((UIUDOBean)bean).LoadToForm(f);

                            // The source form is closed only after the copy has been loaded,
                            // leaving the new form open.
                            form.Close();
                            Memory.ReleaseComObject(form);
                        }
                        finally
                        {
                            // The new form is unfrozen in finally so it still redraws if copying
                            // throws.
                            f.Freeze(false);
                        }
                        break;
                }
            }
            finally
            {
                // Runs for every menu ID, not just "Duplicate".
                Memory.ReleaseComObject(form);
            }
        }
    }
}
