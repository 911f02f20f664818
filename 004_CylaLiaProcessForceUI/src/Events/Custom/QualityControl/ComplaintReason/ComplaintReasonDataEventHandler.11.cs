/*
 * Handles data events for forms of type DORBEFEN_ComplaintRsn. Before an add, update or delete, it
 * builds a complaint reason document from the form's contents and cancels the action with
 * SetBubbleEvent(false, ...) when the document rejects it. After an add or a load, it resets or
 * refreshes form fields. Updates span two events that share tempForm and tempUdo, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. Most handlers freeze the form
 * while they change it and release every COM object they obtain in a finally block.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    [EnableEvent("DORBEFEN_ComplaintRsn")]
    internal partial class ComplaintReasonDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ComplaintReasonDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form reference is released in the finally block below. The caller's
            // businessObjectInfo still refers to it, so it must not be used after this handler
            // returns.
            var _form = businessObjectInfo.CurrentForm;

            try
            {
                _form.Freeze(true);
                // The document starts empty and is filled from the form. LoadToFormBeforeAdd then
                // decides whether the add may go ahead, and ErrorDescription carries the reason
                // for a refusal into the translated message.
                IComplaintReason _udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (_udo as UIUDOBean).LoadFromForm(_form, true);
                if (!(_udo as UIUDOBean).LoadToFormBeforeAdd(_form))
                {
                    SetBubbleEvent(false,
                                   CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                       "DORBEFEN_ProcessForceForm_AddError", _udo.ErrorDescription));
                }
            }
            catch (System.Exception error)
            {
                // Any exception also cancels the add, so a failure can never let the record be
                // saved. The error is both shown through the bubble message and registered.
                SetBubbleEvent(false,
                               CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                   "DORBEFEN_ProcessForceForm_AddError", error.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                // This runs whether the add was cancelled, refused or allowed, so the form is
                // never left frozen.
                _form.Freeze(false);
                Memory.ReleaseComObject(_form);
            }
        }// OnFormDataAddBefore

        /// <summary>
        /// After a successful add, the three checkbox items are enabled again and the group name
        /// and type code user data sources are cleared.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var _form = businessObjectInfo.CurrentForm;
            // Each intermediate COM object is held in its own variable so the finally block can
            // release it. Chained access such as _form.Items.Item(...) would leave unreleased
            // references.
            var _items = _form.Items;

            var _cusItem = _items.Item("CustCbx");
            var _suppItem = _items.Item("SuppCbx");
            var _interItem = _items.Item("IntCbx");

            var _dataSources = _form.DataSources;
            var _uDataSources = _dataSources.UserDataSources;

            var _groupName = _uDataSources.Item("CrsGNmDs");
            var _typeCode = _uDataSources.Item("CrsGTCDs");

            try
            {
                _form.Freeze(true);

                _cusItem.Enabled = true;
                _suppItem.Enabled = true;
                _interItem.Enabled = true;

                _groupName.ValueEx = "";
                _typeCode.ValueEx = "";
            }
            finally
            {
                _form.Freeze(false);

                // Objects are released in the reverse order of acquisition, so children are
                // released before the collections and the form they came from.
                Memory.ReleaseComObject(_typeCode);
                Memory.ReleaseComObject(_groupName);
                Memory.ReleaseComObject(_uDataSources);
                Memory.ReleaseComObject(_dataSources);
                Memory.ReleaseComObject(_interItem);
                Memory.ReleaseComObject(_suppItem);
                Memory.ReleaseComObject(_cusItem);
                Memory.ReleaseComObject(_items);
                Memory.ReleaseComObject(_form);
            }
        }// OnFormDataAddAfter

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A form kept from an earlier update is released before the field is overwritten.
                // Without this, each update would leave one COM reference behind.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                }
                // tempForm and tempUdo are deliberately not released here, because
                // OnFormDataUpdateAfter needs both to write the document back to the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update and reports the document's ErrorDescription.
                // tempUdo stays set, so OnFormDataUpdateAfter still finds a document if it runs
                // anyway.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false,
                                   CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                       "DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception error)
            {
                SetBubbleEvent(false,
                               CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                   "DORBEFEN_ProcessForceForm_UpdateError", error.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(error.Message, true, error);
            }
        }// OnFormDataUpdateBefore

        /// <summary>
        /// Writes the state of the document kept by OnFormDataUpdateBefore back into the same form,
        /// then unfreezes it. If tempUdo or tempForm were never set, the catch itself would fail on
        /// tempForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception error)
            {
                tempForm.Freeze(false);
                // At this point the event is already past, so the failure is only shown on the
                // status bar and registered. Nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", error.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(error.Message, true, error);
            }
        }// OnFormDataUpdateAfter

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var _form = businessObjectInfo.CurrentForm;

            try
            {
                _form.Freeze(true);
                IComplaintReason _udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (_udo as UIUDOBean).LoadFromForm(_form, true);
                // When CanDelete returns false, the delete is cancelled with a fixed message that
                // has no detail argument. When it returns true, the delete goes ahead and the
                // group name and type code sources are cleared first.
                if (!_udo.CanDelete())
                {
                    SetBubbleEvent(false,
                                   CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                       "DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    var _dataSources = _form.DataSources;
                    var _uDataSources = _dataSources.UserDataSources;

                    var _groupName = _uDataSources.Item("CrsGNmDs");
                    var _typeCode = _uDataSources.Item("CrsGTCDs");

                    // The inner finally releases the four data source objects even if clearing a
                    // value throws. The outer catch then cancels the delete and the outer finally
                    // unfreezes the form.
                    try
                    {
                        _groupName.ValueEx = "";
                        _typeCode.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(_typeCode);
                        Memory.ReleaseComObject(_groupName);
                        Memory.ReleaseComObject(_uDataSources);
                        Memory.ReleaseComObject(_dataSources);
                    }
                }
            }
            catch (System.Exception error)
            {
                SetBubbleEvent(false,
                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                        "DORBEFEN_ProcessForceForm_DeleteError", error.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                _form.Freeze(false);
                Memory.ReleaseComObject(_form);
            }
        }// OnFormDataDeleteBefore

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var _form = businessObjectInfo.CurrentForm;

            try
            {
                _form.Freeze(true);
                // The document is read from the freshly loaded form and then written back through
                // LoadToFormAfterLoad, which lets the document fill in values the load itself does
                // not set.
                IComplaintReason _udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (_udo as UIUDOBean).LoadFromForm(_form, true);
                (_udo as UIUDOBean).LoadToFormAfterLoad(_form);
                // A form opened in view mode stays in view mode. Any other mode, for example
                // update mode after the values written above, is set to OK mode, so the
                // just-loaded record does not count as changed.
                if (_form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    _form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception error)
            {
                // Load errors are only displayed and registered; the load itself is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", error.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                _form.Freeze(false);
                Memory.ReleaseComObject(_form);
            }
        }// OnFormDataLoadAfter

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ComplaintRsn reach the handlers above, which matches the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintRsn";
        }// HandleEvent
    }
}
