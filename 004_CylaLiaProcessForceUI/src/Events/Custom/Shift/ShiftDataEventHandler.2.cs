/*
 * Checks and refreshes data on the DORBEFEN_Shift form through a shift document. Before an add or
 * update, a document is built from the factory and filled from the form, and its before-add or
 * before-update step decides through SetBubbleEvent whether the operation goes ahead. After a
 * load, the document writes back to the form and the form is set to OK mode. HandleEvent limits
 * these handlers to that form type, and each handler creates its own document, so no state is
 * shared between calls.
 */
using System;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    /// <summary>
    /// The attribute argument is the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_Shift")]
    class ShiftDataEventHandler : ApplicationDataEvent
    {
        #region Public Methods

        /// <summary>
        /// Method for hanldling event before form data add
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IShift shift;
            // LoadFromForm runs before the try block, so an exception from creating or filling the
            // document is not caught here and the bubble event is not set to false by this
            // handler.
            shift = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_Shift) as IShift;
            (shift as UIUDOBean).LoadFromForm(form);

            try
            {
                // The bool from LoadToFormBeforeAdd goes to SetBubbleEvent, so a false result
                // cancels the add. If it throws, the add is cancelled as well and the status bar
                // message is shown.
                SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeAdd(form));
            }

            catch (Exception ex)
            {
                // The status bar text has the form "<translated add error>: <exception message>".
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }



        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Method for hanldling event before form data update
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IShift shift;
            shift = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_Shift) as IShift;
            (shift as UIUDOBean).LoadFromForm(form);

            try
            {
                // Same pattern as the add handler, using the update check, so a false result or an
                // exception cancels the update.
                SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeUpdate(form));
            }

            catch (Exception ex)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }
                   
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The document is read from the just-loaded form and then written back, so the form is
            // refilled through the document's own logic.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IShift shift;
            shift = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_Shift) as IShift;
            (shift as UIUDOBean).LoadFromForm(form);

            (shift as UIUDOBean).LoadToForm(form);

            // This is set after LoadToForm so the form ends in OK mode once LoadToForm has written
            // to it.
            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_Shift form type are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }


        #endregion Public Methods
    }
}
