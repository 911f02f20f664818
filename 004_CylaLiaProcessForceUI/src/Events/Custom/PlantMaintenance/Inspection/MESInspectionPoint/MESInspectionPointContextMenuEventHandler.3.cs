/*
 * Handles the "Duplicate" menu item on this form type by copying a record into a new form. It
 * reads the clicked form into one document object, opens a new form of the same type in add mode,
 * and binds a second document object to it. It then copies nine fields across, writes them to the
 * new form and closes the source. Other menu items do nothing after the click, and the
 * before-click callback is empty.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            SAPbouiCOM.Form sourceForm = menuEvent.CurrentForm;

            try
            {
                if (menuEvent.MenuUID == "Duplicate")
                {
                    // udoFrom is filled from the source form while it is still open, since that
                    // form is closed further down.
                    IMESInspectionPoint udoFrom = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                    (udoFrom as UIUDOBean).LoadFromForm(sourceForm);

                    SAPbouiCOM.Form newForm = FormDispatcher.Dispatch("MESInspectionPoint").LoadForm(null);
                    try
                    {
                        // The freeze stops redraws while fields are written, and the inner finally
                        // unfreezes the form even if copying throws.
                        newForm.Freeze(true);
                        // Add mode is set before udoTo is bound to the form, so the copied values
                        // land in a form that is adding a record.
                        newForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;

                        IMESInspectionPoint udoTo = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                        (udoTo as UIUDOBean).LoadFromForm(newForm);

                        // Code is copied too, so the new form starts with the same Code as the
                        // source.
                        udoTo.Code = udoFrom.Code;
                        udoTo.U_Description = udoFrom.U_Description;
                        udoTo.U_Class = udoFrom.U_Class;
                        udoTo.U_Category = udoFrom.U_Category;
                        udoTo.U_DataType = udoFrom.U_DataType;
                        udoTo.U_DirectionType = udoFrom.U_DirectionType;
                        udoTo.U_Server = udoFrom.U_Server;
                        udoTo.U_Database = udoFrom.U_Database;
                        udoTo.U_Table = udoFrom.U_Table;

                        (udoTo as UIUDOBean).LoadToForm(newForm);


                        // The source form is closed only after the copy reaches the new form; if
                        // an earlier step throws, it stays open.
                        sourceForm.Close();
                        Memory.ReleaseComObject(sourceForm);
                    }
                    finally
                    {
                        newForm.Freeze(false);
                    }
                }
            }
            finally
            {
                // This runs for every menu click, not only Duplicate.
                Memory.ReleaseComObject(sourceForm);
            }
        }
    }
}
