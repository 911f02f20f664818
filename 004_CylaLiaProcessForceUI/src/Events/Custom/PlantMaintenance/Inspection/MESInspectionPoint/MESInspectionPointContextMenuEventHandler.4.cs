/*
 * Handles the Duplicate context-menu command on the MES inspection point form. After the click, it
 * reads the current form into a document object and opens a new form of the same type in add mode.
 * It then copies a fixed set of fields into the new form and closes the source form. Any other
 * menu UID goes straight to cleanup.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [EnableEvent("DORBEFEN_MESInspPoint")]
    internal class MESInspectionPointContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Left empty, so a click is neither inspected nor blocked before it runs.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                #region Duplicate

                // Only the Duplicate UID triggers copying; other clicks reach just the release in
                // the outer finally block.
                if (menuEvent.MenuUID == "Duplicate")
                {
                    IMESInspectionPoint copyFrom = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.boMESInspPoint);

                    (copyFrom as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // LoadForm(null) opens a new MESInspectionPoint form to receive the copy.
                    var formDuplicate = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("MESInspectionPoint").LoadForm(null);

                    try
                    {
                        // Freezing stops redraws while fields are written; the finally block
                        // unfreezes the form even if a copy step throws.
                        formDuplicate.Freeze(true);
                        formDuplicate.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                        IMESInspectionPoint toUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.boMESInspPoint);
                        (toUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(formDuplicate);

                        // Only the fields listed here carry over, Code included; anything else
                        // keeps what the new form was loaded with.
                        toUdo.Code = copyFrom.Code;
                        toUdo.U_Description = copyFrom.U_Description;
                        toUdo.U_Class = copyFrom.U_Class;
                        toUdo.U_Category = copyFrom.U_Category;
                        toUdo.U_DataType = copyFrom.U_DataType;
                        toUdo.U_DirectionType = copyFrom.U_DirectionType;
                        toUdo.U_Server = copyFrom.U_Server;
                        toUdo.U_Database = copyFrom.U_Database;
                        toUdo.U_Table = copyFrom.U_Table;

                        (toUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(formDuplicate);
                        form.Close();
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                    finally
                    {
                        formDuplicate.Freeze(false);
                    }
                }

                #endregion
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
