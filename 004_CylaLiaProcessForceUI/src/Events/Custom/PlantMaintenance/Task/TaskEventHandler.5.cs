/*
 * Reacts to item events on the form named in the EnableEvent attribute. Link presses in the
 * checklist matrix open a form tied to the clicked row. Matrix loads are cancelled while a
 * countdown kept in the form's "Load" user data source is above zero. Item presses are handed to
 * ChangeFolder. Each handler gets its COM form from the event and releases it, and any other COM
 * objects it fetched, in a finally block, so they are freed even when a step throws.
 */
using System;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    class TaskEventHandler : ApplicationItemEvent 
    {

        /// <summary>
        /// Runs before a matrix link press is handled, and only for the "DORBEFEN_TSK1" matrix. For
        /// each known column, a new task document is created and loaded from the form. The clicked
        /// row's value is then read from that document's checklist lines, not from the matrix cell.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                switch (itemEvent.ItemUID)
                {
                    case "DORBEFEN_TSK1":

                        switch (itemEvent.ColUID)
                        {
                            case "CheckCode":
                                ITask taskFC4 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UDO_PlantMaintenanceTask);
                                ((UIUDOBean)taskFC4).LoadFromForm(form);
                                taskFC4.Checklists.SetCurrentLine(itemEvent.Row - 1);
                                // An empty code means nothing is linked, so no form opens.
                                if (!string.IsNullOrEmpty(taskFC4.Checklists.U_CheckCode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", taskFC4.Checklists.U_CheckCode, ObjectTypes.DORBEFEN_UDO_MaintenanceTemplate);
                                break;
                            case "MeterType1":

                                ITask taskFC43 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UDO_PlantMaintenanceTask);
                                ((UIUDOBean)taskFC43).LoadFromForm(form);
                                taskFC43.Checklists.SetCurrentLine(itemEvent.Row - 1);
                                // The meter type is only checked for presence here. The dispatched
                                // form is loaded without that value being passed to it.
                                if (!string.IsNullOrEmpty(taskFC43.Checklists.U_MeterType))
                                    FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
                                break;
                            case "Findings":

                                ITask taskFC42 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UDO_PlantMaintenanceTask);
                                ((UIUDOBean)taskFC42).LoadFromForm(form);
                                taskFC42.Checklists.SetCurrentLine(itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(taskFC42.Checklists.U_Findings))
                                    FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm();
                                break;
                            case "MICode":

                                ITask taskFC41 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UDO_PlantMaintenanceTask);
                                ((UIUDOBean)taskFC41).LoadFromForm(form);
                                taskFC41.Checklists.SetCurrentLine(itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(taskFC41.Checklists.U_MICode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", taskFC41.Checklists.U_MICode, ObjectTypes.DORBEFEN_UDO_MainItem);
                                break;
                            case "TempMO":
                                ITask taskFC40 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UDO_PlantMaintenanceTask);
                                ((UIUDOBean)taskFC40).LoadFromForm(form);
                                taskFC40.Checklists.SetCurrentLine(itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(taskFC40.Checklists.U_TemplateMainOrder))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", taskFC40.Checklists.U_TemplateMainOrder, ObjectTypes.DORBEFEN_UDO_TemplateMainOrder);
                                break;
                            case "PhsMICode":
                                ITask taskFC44 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UDO_PlantMaintenanceTask);
                                ((UIUDOBean)taskFC44).LoadFromForm(form);
                                ((global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task.Task)taskFC44).UpdateChecklistDataSources();
                                taskFC44.Checklists.SetCurrentLine(itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(taskFC44.Checklists.DS_PhysicalMICode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", taskFC44.Checklists.DS_PhysicalMICode, ObjectTypes.DORBEFEN_UDO_MainItem);
                                break;

                        }
                        break;

                }

            }

            finally
            {
                // Runs whichever column matched, including when no case applies.
                Memory.ReleaseComObject(form);
            }

        }

        /// <summary>
        /// The "Load" user data source works as a countdown. While its value converts to a positive
        /// number, each matrix load is cancelled and the stored value is decremented. For example,
        /// "2" cancels the next two loads and leaves "0", after which loads go ahead. If the value
        /// fails to convert, the empty catch swallows the error and the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var udsFlag = userDataSources.Item("Load");
            try
            {
                var counter = Convert.ToInt32(udsFlag.ValueEx);
                if (counter > 0)
                {
                    // Setting the bubble flag to false is what cancels this load.
                    SetBubbleEvent(false);
                    udsFlag.ValueEx = (--counter).ToString();
                }

            }
            catch
            {

            }
            finally
            {
                // The COM objects are released in reverse order of how they were fetched.
                Memory.ReleaseComObject(udsFlag);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After any item press, the form and the pressed item's ID are passed to ChangeFolder.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                ChangeFolder(form, itemEvent.ItemUID);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
    }
}
