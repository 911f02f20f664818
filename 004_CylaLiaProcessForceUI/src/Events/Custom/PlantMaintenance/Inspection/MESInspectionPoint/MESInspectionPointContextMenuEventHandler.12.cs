/*
 * When the Duplicate menu entry is clicked on an inspection-point form, opens a new
 * inspection-point form in add mode and fills it with values read from the clicked form. A
 * document is loaded from the clicked form; the new form is frozen while a second document, loaded
 * from it, receives the copied Code and U_ fields and is written back. Any other menu UID does
 * nothing, and the clicked form's COM object is released on every path.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>
    /// Handles context-menu clicks only for forms of type DORBEFEN_MESInspPoint; nothing is done
    /// before the click is processed.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref  PMenuEvent menuEvent, bool BubbleEvent)
        {

        }

        public override void OnMenuClickAfter(ref  PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Taken before the try so the outer finally can release it, whatever the menu UID and
            // even if an exception is thrown.
            var form = menuEvent.CurrentForm;
            try
            {
                if (menuEvent.MenuUID == "Duplicate")
                {
                    SAPbouiCOM.Form targetForm = null;

                    IMESInspectionPoint document = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    targetForm = FormDispatcher.Dispatch("MESInspectionPoint").LoadForm();
                    try
                    {
                        targetForm.Freeze(true);
                        targetForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;

                        // Loaded from the new form first, so any field not copied below keeps the
                        // value that form opened with.
                        IMESInspectionPoint newDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                        (newDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(targetForm);

                        // The Code is copied too, so the new record starts with its source's Code.
                        newDocument.Code = document.Code;

                        newDocument.U_Description = document.U_Description;
                        newDocument.U_Class = document.U_Class;
                        newDocument.U_Category = document.U_Category;

                        newDocument.U_DataType = document.U_DataType;
                        newDocument.U_DirectionType = document.U_DirectionType;
                        newDocument.U_Server = document.U_Server;
                        newDocument.U_Database = document.U_Database;
                        newDocument.U_Table = document.U_Table;

                        (newDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(targetForm);
                    }
                    finally
                    {
                        // Runs even if copying throws, so the new form is not left frozen.
                        targetForm.Freeze(false);
                    }
                    return;
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
