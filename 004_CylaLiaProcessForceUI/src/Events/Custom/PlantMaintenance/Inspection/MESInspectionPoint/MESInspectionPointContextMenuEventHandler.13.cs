/*
 * Handles menu clicks on the inspection point form. After the Duplicate menu, it reads the current
 * form into an inspection point bean, opens a fresh inspection point form in add mode, reads that
 * form into a second bean, copies a fixed set of fields across, and writes the second bean back to
 * the new form. The new form is unfrozen and the source form released in finally blocks, so a
 * failure midway still leaves the UI usable.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>
    /// Runs only for forms of type DORBEFEN_MESInspPoint; acts after the "Duplicate" menu to open a
    /// new add-mode form prefilled from the current one.
    /// </summary>
    [EnableEvent("DORBEFEN_MESInspPoint")]
    internal class MESInspectionPointContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing runs before the menu action, so every menu click goes ahead unchanged.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The source form is released in the finally block for every menu UID, not only for
            // Duplicate.
            var form = menuEvent.CurrentForm;
            try
            {
                switch (menuEvent.MenuUID)
                {
                    case "Duplicate":
                        IMESInspectionPoint currentObject = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                        (currentObject as UIUDOBean).LoadFromForm(form);
                        var newForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("MESInspectionPoint").LoadForm();
                        try
                        {
                            newForm.Freeze(true);
                            // The new form is switched to add mode before it is read, so saving it
                            // creates a new record rather than updating one.
                            newForm.Mode = BoFormMode.fm_ADD_MODE;
                            // The new bean is first read from the blank form, so any field not
                            // copied below keeps that form's defaults.
                            IMESInspectionPoint newObject = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                            (newObject as UIUDOBean).LoadFromForm(newForm);
                            // Code is copied along with the other fields, so the new record starts
                            // with the same Code as the source.
                            newObject.Code = currentObject.Code;
                            newObject.U_Description = currentObject.U_Description;
                            newObject.U_Class = currentObject.U_Class;
                            newObject.U_Category = currentObject.U_Category;
                            newObject.U_DataType = currentObject.U_DataType;
                            newObject.U_DirectionType = currentObject.U_DirectionType;
                            newObject.U_Server = currentObject.U_Server;
                            newObject.U_Database = currentObject.U_Database;
                            newObject.U_Table = currentObject.U_Table;
                            (newObject as UIUDOBean).LoadToForm(newForm);
                        }
                        finally
                        {
                            newForm.Freeze(false);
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
