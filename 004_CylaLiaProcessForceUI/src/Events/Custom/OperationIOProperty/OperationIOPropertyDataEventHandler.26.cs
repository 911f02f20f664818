/*
 * Handles data events for one form type: before an add or update it loads an operation in/out
 * property document from the form and lets that document decide whether the event goes on. Before
 * a delete it asks the document whether deletion is allowed. After a load it writes the document
 * back to the form and sets whether the oprCodBox field can be edited. Each handler builds its own
 * document through UdoFactoryClass, so nothing is kept between events. Any failure cancels the
 * event by passing false to SetBubbleEvent.
 */
using System;
using System.Windows.Forms;

using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Helpers;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents;


namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// This string must match the one HandleEvent compares against, or this handler's events are
    /// not claimed.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        #region Constructor
        public OperationIOPropertyDataEventHandler()
            : base()
        { }
        #endregion

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)

        {
            var form = businessObjectInfo.CurrentForm;

            // The document is created with an empty key and filled only from the current form's
            // data.
            IOperationInOutProperty udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
            (udo as UIUDOBean).LoadFromForm(form);
            try
            {

                // The boolean from LoadToFormBeforeAdd becomes the bubble flag, so a false result
                // cancels the add.
                SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(form));


            }
            catch (Exception ex)
            {

                // On an exception the bubble event is set to false, cancelling the add, and a
                // status bar error is shown.
                SetBubbleEvent(false);
                Connection.ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}",
                    Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);

            }


        }

        /// <summary>
        /// Nothing runs after an add or update, so these stay as empty overrides.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            IOperationInOutProperty udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
            (udo as UIUDOBean).LoadFromForm(form);
            try
            {


                // The update path works like the add path: a false result from
                // LoadToFormBeforeUpdate cancels the update.
                SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeUpdate(form));

            }
            catch (Exception ex)
            {
                // As with add, an exception cancels the update, but the status bar text uses the
                // update-error translation key.
                SetBubbleEvent(false);
                Connection.ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}",
                    Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);

            }



        }
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The delete path reads the application's active form, not
            // businessObjectInfo.CurrentForm.
            var form = Connection.ConnectionHolder.Application.Forms.ActiveForm;

            IOperationInOutProperty udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty);

            try
            {
                // The form is frozen while the document loads, and the finally block unfreezes it
                // even if loading or CanDelete throws.
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    // The document's ErrorDescription is passed as the reason the delete is
                    // cancelled.
                    SetBubbleEvent(false, udo.ErrorDescription);
                }


            }
            catch (Exception ex)
            {

                // An exception also cancels the delete, and its message is passed along.
                SetBubbleEvent(false, ex.Message);
            }

            finally
            {
                form.Freeze(false);
            }

        }


        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            var form = businessObjectInfo.CurrentForm;

            // After a load, the form's data go into the document and are then written back through
            // LoadToForm.
            IOperationInOutProperty udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
            (udo as UIUDOBean).LoadFromForm(form);
            (udo as UIUDOBean).LoadToForm(form);


            // In view mode the form's mode and field editability are left as they are.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                // The mode is set to OK, so the freshly loaded record counts as unchanged.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                if (!udo.CanDelete())
                {
                    // When the record can't be deleted, oprCodBox is made non-editable; otherwise
                    // the else branch makes it editable.
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                }
            }

        }


        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            // The comparison is exact and case-sensitive; any other FormTypeEx returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE"
              ;
        }



    }
}
