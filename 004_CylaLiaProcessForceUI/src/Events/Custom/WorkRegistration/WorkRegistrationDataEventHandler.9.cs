/*
 * Checks and refreshes work registration forms around the UI's add, update, delete and load data
 * events. Each handler creates a new work registration document from the factory and fills it from
 * the current form. The handler then lets the event continue, or cancels it with a status bar
 * error and SetBubbleEvent(false). Updates span two events. The before-handler stores the form and
 * document in tempForm and tempUdo, and the after-handler reuses them to write the document back,
 * so OnFormDataUpdateAfter depends on OnFormDataUpdateBefore having run first.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;

namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [EnableEvent("DORBEFEN_WorkReg")]
    internal partial class WorkRegistrationDataEventHandler : Core.UI.Events.ApplicationDataEvent
    {
        public WorkRegistrationDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add when anything throws or when the document built from the form rejects
        /// LoadToFormBeforeAdd. The finally block unfreezes the form in every case.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var myForm = businessObjectInfo.CurrentForm;
            try
            {
                myForm.Freeze(true);

                var uDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttWorkReg) as IWorkRegistration;

                (uDO as UIUDOBean).LoadFromForm(myForm);
                // A false result means the document refused the form data, so its ErrorDescription
                // is shown and bubbling stops.
                if (!(uDO as UIUDOBean).LoadToFormBeforeAdd(myForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", uDO.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception Ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                myForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                // Stored in fields, not locals, so OnFormDataUpdateAfter can load this same
                // document back into the same form.
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttWorkReg) as IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // On success the form stays frozen here, and OnFormDataUpdateAfter unfreezes it
                // after reloading.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception Ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates a "Load" user data source with value 1 before the reload. Any exception
                // from Add is swallowed, such as when the source already exists from an earlier
                // update.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception Ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
            }

            try
            {
                // Sets "Load" to "2" once the reload has been attempted, and ignores any failure.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var myForm = businessObjectInfo.CurrentForm;
            try
            {
                myForm.Freeze(true);

                var uDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttWorkReg) as IWorkRegistration;
                (uDO as UIUDOBean).LoadFromForm(myForm);
                // CanDelete judges the data loaded from the form. A false result cancels the
                // delete and shows the document's ErrorDescription.
                if (!uDO.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", uDO.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception Ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                myForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var myForm = businessObjectInfo.CurrentForm;
            try
            {
                myForm.Freeze(true);

                // Loads the document from the form and immediately writes it back, so the form
                // shows the document's version of the loaded record.
                var uDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttWorkReg) as IWorkRegistration;
                (uDO as UIUDOBean).LoadFromForm(myForm);
                (uDO as UIUDOBean).LoadToForm(myForm);


                // Puts the form in OK mode after loading, unless it is in view mode, which is left
                // unchanged.
                if (myForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    myForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception Ex)
            {
                // Unlike the before-handlers, this only reports load errors and does not stop
                // bubbling.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
            }
            finally
            {
                myForm.Freeze(false);
            }
        }

        /// <summary>
        /// Handles only forms whose FormTypeEx is "DORBEFEN_WorkReg", the same id as in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";
        }
    }
}
