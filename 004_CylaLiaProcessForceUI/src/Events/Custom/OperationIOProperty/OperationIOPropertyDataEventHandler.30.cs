/*
 * Checks and writes back operation input/output property records on forms of type
 * DORBEFEN_OIOP_CODE around add, update, delete and load. Each handler builds a new document
 * through UdoFactoryClass and fills it from the form with LoadFromForm. It then either writes
 * results back to the form or asks the document whether the step may go ahead.
 * SetBubbleEvent(false) cancels the step. Add and update failures appear on the status bar with a
 * translated prefix, delete failures travel as the SetBubbleEvent message, and load locks or
 * unlocks the code field depending on CanDelete.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        #region Constructor
        public OperationIOPropertyDataEventHandler()
        {
        }
        #endregion
        #region FormProcessings

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // LoadFromForm runs before the try, so an exception it throws is not turned into a
            // status-bar message here.
            IOperationInOutProperty operationInOutPropertyDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.T_OperationInOutProperty) as IOperationInOutProperty;

            (operationInOutPropertyDocument as UIUDOBean).LoadFromForm(form);

            try
            {
                // A false result stops the add; an exception is reported on the status bar and
                // stops it too.
                this.SetBubbleEvent((operationInOutPropertyDocument as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                // The text reads as the translated add error, a colon, then the exception message,
                // shown briefly as an error.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Nothing further happens after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            return;
        }

        /// <summary>
        /// Follows the same steps as the add check, but uses LoadToFormBeforeUpdate and the update
        /// error text.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IOperationInOutProperty operationInOutPropertyDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.T_OperationInOutProperty) as IOperationInOutProperty;

            (operationInOutPropertyDocument as UIUDOBean).LoadFromForm(form);

            try
            {
                this.SetBubbleEvent((operationInOutPropertyDocument as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception e)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            return;
        }

        /// <summary>
        /// Takes the form from the application's active form rather than from the event info.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            IOperationInOutProperty operationInOutPropertyDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.T_OperationInOutProperty);
            try
            {
                // The form stays frozen while the document is loaded and checked; the finally
                // block unfreezes it on every path, including an exception.
                form.Freeze(true);
                (operationInOutPropertyDocument as UIUDOBean).LoadFromForm(form);
                // When CanDelete refuses, its ErrorDescription becomes the message that cancels
                // the delete.
                if (!operationInOutPropertyDocument.CanDelete())
                {
                    SetBubbleEvent(false, operationInOutPropertyDocument.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                // Any failure while loading or checking also cancels the delete, with the
                // exception text as the message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After a record loads, the document is read from the form and written straight back,
            // so the form shows whatever LoadToForm sets.
            Form form = businessObjectInfo.CurrentForm;
            IOperationInOutProperty operationInOutPropertyDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.T_OperationInOutProperty) as IOperationInOutProperty;
            (operationInOutPropertyDocument as UIUDOBean).LoadFromForm(form);
            (operationInOutPropertyDocument as UIUDOBean).LoadToForm(form);

            // In view mode nothing more changes. In any other mode the form is forced to OK mode,
            // and oprCodBox is editable in OK mode only when CanDelete is true. For example,
            // CanDelete false leaves the code locked.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                if (!operationInOutPropertyDocument.CanDelete())
                {
                    (form.Items.Item("oprCodBox")).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    (form.Items.Item("oprCodBox")).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_True);
                }
            }
        }
            #endregion
            /// <summary>
            /// Matches on FormTypeEx, the same form type named in the EnableEvent attribute.
            /// </summary>
            public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
