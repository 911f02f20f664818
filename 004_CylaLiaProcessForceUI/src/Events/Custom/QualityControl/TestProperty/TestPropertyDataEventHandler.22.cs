/*
 * Keeps the test property form and a test property document in step across add, update, delete and
 * load. Each before-event gets a document from the factory and fills it from the form. When the
 * document rejects the operation or an exception occurs, the event is cancelled with a translated
 * message through SetBubbleEvent(false, ...). Update is split across two events: the before-event
 * keeps the document in tempUdo and the form in tempForm and leaves the form frozen, and the
 * after-event writes the document back and unfreezes the form. For this reason the two update
 * handlers must run in that order. After an add, and before a permitted delete, the four user data
 * sources TsGrCodDs, TsGrNamDs, TsGrRmkDs and TsPrUseDs are cleared.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    internal partial class TestPropertyDataEventHandler : ApplicationDataEvent
    {

        public TestPropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProperty);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);
                // LoadToFormBeforeAdd returning false cancels the add and shows the document's
                // ErrorDescription inside the AddError message.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, and the error is both shown to the user and
                // registered.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form's COM object is released here, so it must not be used after this point
                // in the method.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Clears the four user data sources once a record has been added; the freeze covers only
        /// the four writes.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var _dataSources_7 = form.DataSources;
            var _userDataSources_8 = _dataSources_7.UserDataSources;
            var _userDataSource_9 = _userDataSources_8.Item("TsGrCodDs");
            var _userDataSource_10 = _userDataSources_8.Item("TsGrNamDs");
            var _userDataSourceRemarks_16 = _userDataSources_8.Item("TsGrRmkDs");
            var _userDataSource_11 = _userDataSources_8.Item("TsPrUseDs");
            try
            {
                form.Freeze(true);
                _userDataSource_9.ValueEx = String.Empty;
                _userDataSource_10.ValueEx = String.Empty;
                _userDataSourceRemarks_16.ValueEx = string.Empty;
                _userDataSource_11.ValueEx = String.Empty;
            }
            finally
            {
                form.Freeze(false);
                // Releases the COM objects in the reverse order to how they were obtained, from
                // the single data sources back to the form.
                Memory.ReleaseComObject(_userDataSource_11);
                Memory.ReleaseComObject(_userDataSourceRemarks_16);
                Memory.ReleaseComObject(_userDataSource_10);
                Memory.ReleaseComObject(_userDataSource_9);
                Memory.ReleaseComObject(_userDataSources_8);
                Memory.ReleaseComObject(_dataSources_7);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.tempForm = businessObjectInfo.CurrentForm;
                // The form stays frozen on purpose until OnFormDataUpdateAfter unfreezes it; if
                // the update is cancelled here, it is unfrozen at once because the after-event
                // may not run to do so.
                this.tempForm.Freeze(true);
                // The document is kept in the tempUdo field and not in a local, because
                // OnFormDataUpdateAfter writes this same document back to the form.
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProperty);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(this.tempForm, true);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(this.tempForm))
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    this.tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // Guards the unfreeze for the case where no form was stored before the exception.
                if (this.tempForm != null)
                {
                    this.tempForm.Freeze(false);
                }
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Uses the tempUdo and tempForm fields set by OnFormDataUpdateBefore. An error here cannot
        /// cancel the update, so it is shown on the status bar instead of through SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // Unfreezes in the catch block as well, so a failed LoadToForm does not leave the
                // form frozen.
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProperty);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);
                // A document that reports CanDelete as false blocks the delete with a fixed
                // message and no error details; the user data sources are then left as they are.
                if (!tempUdo.CanDelete())
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // The data sources are cleared only when the delete may go ahead; the inner
                    // finally releases them even if a write fails.
                    var _dataSources_12 = form.DataSources;
                    var _userDataSources_13 = _dataSources_12.UserDataSources;
                    var _userDataSource_14 = _userDataSources_13.Item("TsGrCodDs");
                    var _userDataSource_15 = _userDataSources_13.Item("TsGrNamDs");
                    var _userDataSourceRemarks_17 = _userDataSources_13.Item("TsGrRmkDs");
                    var _userDataSource_16 = _userDataSources_13.Item("TsPrUseDs");
                    try
                    {
                        _userDataSource_14.ValueEx = String.Empty;
                        _userDataSource_15.ValueEx = String.Empty;
                        _userDataSourceRemarks_17.ValueEx = String.Empty;
                        _userDataSource_16.ValueEx = String.Empty;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(_userDataSource_16);
                        Memory.ReleaseComObject(_userDataSourceRemarks_17);
                        Memory.ReleaseComObject(_userDataSource_15);
                        Memory.ReleaseComObject(_userDataSource_14);
                        Memory.ReleaseComObject(_userDataSources_13);
                        Memory.ReleaseComObject(_dataSources_12);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one raised while clearing the data sources, cancels the
                // delete.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProperty);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);
                (tempUdo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // After that write-back, any mode other than view is set to OK mode; a form in
                // view mode keeps its mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // An error here is shown on the status bar and registered, and the event is not
                // cancelled.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_TestPrp are handled; every other form's data events are
        /// ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
        }

    }
}
