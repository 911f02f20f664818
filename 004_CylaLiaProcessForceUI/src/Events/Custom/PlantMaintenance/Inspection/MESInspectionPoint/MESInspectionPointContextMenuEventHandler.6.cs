/*
 * On a "Duplicate" menu click, reads the inspection point shown on the current form into one
 * document object and opens a fresh inspection point form in add mode. It then binds a second
 * document object to that new form, copies the code and eight U_ fields across, writes them back
 * to the new form and closes the source form. Menu IDs other than "Duplicate" do nothing beyond
 * releasing the current form's COM reference in the outer finally.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    using System;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core.Factory;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.DI.Tools;
    using CylaLia.ProcessForce.API.Core;

    /// <summary>
    /// Handles context-menu clicks on forms registered under DORBEFEN_MESInspPoint.
    /// </summary>
    [EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empty, so nothing is checked or blocked before a menu action runs.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form oForm = menuEvent.CurrentForm;

            try
            {
                switch (menuEvent.MenuUID)
                {
                    // Only this menu ID is handled; any other ID falls through the switch straight
                    // to the outer finally.
                    case "Duplicate":
                        // Takes the source form's current field values into a new document object.
                        IMESInspectionPoint mESInspectionPoint = (IMESInspectionPoint)UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_Document_DORBEFEN_MESInspectionPoint);
                        ((UIUDOBean)mESInspectionPoint).LoadFromForm(oForm);

                        Form newForm = FormDispatcher.Dispatch("MESInspectionPoint")
                        .LoadForm(null);
                        try
                        {
                            // Freezing stops redraws while mode and fields change; the inner
                            // finally unfreezes the form even if a copy step throws.
                            newForm.Freeze(true);
                            // Add mode is set before the second object reads the form, so the
                            // copied values land in a form that creates a record instead of
                            // editing the source.
                            newForm.Mode = BoFormMode.fm_ADD_MODE;

                            IMESInspectionPoint mESInspectionPointNew = (IMESInspectionPoint)UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_Document_DORBEFEN_MESInspectionPoint);
                            ((UIUDOBean)mESInspectionPointNew).LoadFromForm(newForm);

                            // Only these nine fields are copied; any other field keeps the value
                            // the new form already had.
                            mESInspectionPointNew.Code = mESInspectionPoint.Code;
                            mESInspectionPointNew.U_Description = mESInspectionPoint.U_Description;
                            mESInspectionPointNew.U_Class = mESInspectionPoint.U_Class;
                            mESInspectionPointNew.U_Category = mESInspectionPoint.U_Category;             
                            mESInspectionPointNew.U_DataType = mESInspectionPoint.U_DataType;            
                            mESInspectionPointNew.U_DirectionType = mESInspectionPoint.U_DirectionType;          
                            mESInspectionPointNew.U_Server = mESInspectionPoint.U_Server;           
                            mESInspectionPointNew.U_Database = mESInspectionPoint.U_Database;          
                            mESInspectionPointNew.U_Table = mESInspectionPoint.U_Table;             

                            ((UIUDOBean)mESInspectionPointNew).LoadToForm(newForm);
                            // The source closes only after the new form is filled, so if an
                            // earlier step throws it stays open.
                            oForm.Close();

                            Memory.ReleaseComObject(oForm);
                            // Leaving the switch here still runs the inner finally first, which
                            // unfreezes the new form.
                            break;
                        }
                        finally
                        {
                            newForm.Freeze(false);
                        }
                }
            }
            finally
            {
                // Runs for every menu ID, including ones the switch ignores.
                Memory.ReleaseComObject(oForm);
            }
        }
    }
}
