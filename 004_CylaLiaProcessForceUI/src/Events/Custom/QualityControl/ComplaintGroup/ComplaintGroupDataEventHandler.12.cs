/*
 * Handles SAP Business One data events for the "DORBEFEN_ComplaintGrp" form by building a
 * complaint group document from the form's contents. Before add, update and delete, the document
 * checks the data, and a failed check or an exception cancels the event with a translated message.
 * After a load, the form is refilled from the document, and after an add three items are
 * re-enabled. The update events must run in order, because OnFormDataUpdateBefore stores the form
 * and document in the tempForm and tempUdo fields that OnFormDataUpdateAfter then uses and
 * releases.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Grids.QualityControl;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    partial class ComplaintGroupDataEventHandler : ApplicationDataEvent
    {

        public ComplaintGroupDataEventHandler()
        {
        }

        /// <summary>
        /// A new document is filled from the form, and LoadToFormBeforeAdd decides whether the add
        /// goes ahead. When it returns false, the add is cancelled with the document's
        /// ErrorDescription in the message. Any exception also cancels the add and is registered.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds back redraws while the form is read and written. The finally
                // block unfreezes the form and releases its COM reference on every path, including
                // a cancel.
                form.Freeze(true);
                // Tworzenie udo
                IComplaintGroup UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);  // Tworzenie nowego dokumentu

                // Ladowanie danych z formualrza do UDO
                (UDO as API.Core.UIUDOBean).LoadFromForm(form, true);
                // Dodwanie UDO
                if (!(UDO as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", UDO.ErrorDescription));
               
            }
            catch (Exception Er)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", Er.Message));
                ExceptionHandler.RegisterError(Er.Message, true, Er);
                 }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a successful add, this re-enables the items "CustCbx", "SuppCbx" and "IntCbx".
        /// There is no catch, so an exception propagates to the caller once finally has unfrozen
        /// and released the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                 
                form.Items.Item("CustCbx").Enabled = true;
                form.Items.Item("SuppCbx").Enabled = true;
                form.Items.Item("IntCbx").Enabled = true;

            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields, not locals, because
                // OnFormDataUpdateAfter reloads the same document into the same form. The form is
                // not frozen here, and is released here only when the update is cancelled; otherwise
                // it must stay live until the after-update handler runs.
                tempForm = businessObjectInfo.CurrentForm;
                // The document is created fresh on each update, so tempUdo never keeps data from
                // an earlier save.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);  // Tworzenie nowego dokumentu

                // Ladowanie danych z formualrza do UDO
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // Aktualizacja UDO
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // Returning false cancels the update, and the message carries the document's
                    // own error text.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception Er)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", Er.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(Er.Message, true, Er);
            }
        }

        /// <summary>
        /// This relies on OnFormDataUpdateBefore having set tempForm and tempUdo for this same
        /// update. It writes the stored document back into the form after the save.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // Unfreezes explicitly here and in the catch block; the finally block only releases the form.
                tempForm.Freeze(false);
            }
            catch (Exception Er)
            {
                tempForm.Freeze(false);
                // At this stage the save has already happened, so the error goes to the status bar
                // instead of cancelling through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Er.Message);
                ExceptionHandler.RegisterError(Er.Message, true, Er);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Before a delete, the document is built from the form and CanDelete decides. A false
        /// result cancels the delete with a fixed message that takes no arguments, while an
        /// exception cancels it with the exception text.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // Tworzenie udo
                IComplaintGroup UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                // Ladowanie danych z formualrza do UDO
                (UDO as API.Core.UIUDOBean).LoadFromForm(form, true);
                // Usuwanie Udo
                if (!UDO.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                
               
               
            }
            catch (Exception Er)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", Er.Message));
                ExceptionHandler.RegisterError(Er.Message, true, Er);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The data just loaded into the form is read into a document, and
                // LoadToFormAfterLoad then writes its derived values back.
                IComplaintGroup UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (UDO as API.Core.UIUDOBean).LoadFromForm(form, true);
                (UDO as API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                // The writes above can leave the form marked as changed, so it is reset to OK
                // mode. View mode is left alone, so a read-only form stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception Er)
            {
                // A load cannot be cancelled here, so failures are only shown on the status bar
                // and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Er.Message);
                ExceptionHandler.RegisterError(Er.Message, true, Er);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms whose FormTypeEx equals "DORBEFEN_ComplaintGrp" are handled, and
        /// every other form is ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp");
        }
    }
}
