/*
 * Checks and loads test property documents around the form's add, update, delete and load events.
 * Before an add, update or delete, it builds a document from the factory and fills it from the
 * form. A failed check or an exception cancels the event with a translated message. An update
 * spans two events: the before handler keeps the document and form in fields and leaves the form
 * frozen, and the after handler writes the document back, unfreezes and releases the form. After
 * an add, and before an allowed delete, four user data source filter values are cleared.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    /// <summary>
    /// The same form code is tested again in HandleEvent, so only events from this form type reach
    /// the handlers.
    /// </summary>
    [EnableEvent(Udo.FormCodes.QualityControl.DORBEFEN_TestPrp)]

    internal class TestPropertyDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // The finally unfreezes and releases the form on every path, including a cancelled add
            // and a caught exception.
            try
            {
                form.Freeze(true);
                API.Documents.QualityControl.TestProperty.ITestProperty udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_TestPrp);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);

                // A false result from LoadToFormBeforeAdd cancels the add, and the document's
                // ErrorDescription goes into the message.
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a failure while loading the document
                // never lets the record be saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { form.Freeze(false); Memory.ReleaseComObject(form); }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            DataSource ds = form.DataSources;
            UserDataSources udss = ds.UserDataSources;
            // The four data sources are looked up outside the try, so the finally only releases
            // objects that were actually obtained.
            UserDataSource udsCodFilter = udss.Item("TsGrCodDs");
            UserDataSource udsNameFilter = udss.Item("TsGrNamDs");
            UserDataSource udsRemFilter = udss.Item("TsGrRmkDs");
            UserDataSource udsUseDateFilter = udss.Item("TsPrUseDs");
            try
            {
                form.Freeze(true);
                // The four filter values are emptied after a successful add.
                udsCodFilter.ValueEx = "";
                udsNameFilter.ValueEx = "";
                udsRemFilter.ValueEx = "";
                udsUseDateFilter.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // Objects are released in reverse order of acquisition: the data sources first,
                // then their collections, then the form.
                Memory.ReleaseComObject(udsUseDateFilter);
                Memory.ReleaseComObject(udsRemFilter);
                Memory.ReleaseComObject(udsNameFilter);
                Memory.ReleaseComObject(udsCodFilter);
                Memory.ReleaseComObject(udss);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// These fields carry the document and frozen form from OnFormDataUpdateBefore to
        /// OnFormDataUpdateAfter on the same handler instance.
        /// </summary>
        private API.Documents.QualityControl.TestProperty.ITestProperty tempUdo;
        private Form tempForm = null;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // On success the form stays frozen here, and OnFormDataUpdateAfter unfreezes it.
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_TestPrp);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // When the check fails the update is cancelled, so the form is unfrozen here
                    // before the message is shown.
                    tempForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // The null test covers an exception thrown before the form could be frozen.
                if (tempForm != null) tempForm.Freeze(false);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The document loaded in OnFormDataUpdateBefore is written back to the form, and only
            // then is the form unfrozen.
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // The finally releases the form and sets the field to null, so the next update
                // starts from a fresh form reference.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { Memory.ReleaseComObject(tempForm); tempForm = null; }
        }      

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.QualityControl.TestProperty.ITestProperty udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_TestPrp);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                // When CanDelete is false the delete is cancelled; the return still runs the outer
                // finally, which unfreezes and releases the form.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                DataSource ds = form.DataSources;
                UserDataSources udss = ds.UserDataSources;
                UserDataSource udsCodFilter = udss.Item("TsGrCodDs");
                UserDataSource udsNameFilter = udss.Item("TsGrNamDs");
                UserDataSource udsRemFilter = udss.Item("TsGrRmkDs");
                UserDataSource udsUseDateFilter = udss.Item("TsPrUseDs");
                try
                {
                    // These filter values are cleared only after CanDelete allows the delete, and
                    // before the delete goes ahead.
                    udsCodFilter.ValueEx = "";
                    udsNameFilter.ValueEx = "";
                    udsRemFilter.ValueEx = "";
                    udsUseDateFilter.ValueEx = "";
                }
                finally
                {
                    Memory.ReleaseComObject(udsUseDateFilter);
                    Memory.ReleaseComObject(udsRemFilter);
                    Memory.ReleaseComObject(udsNameFilter);
                    Memory.ReleaseComObject(udsCodFilter);
                    Memory.ReleaseComObject(udss);
                    Memory.ReleaseComObject(ds);
                }
            }
            catch (Exception ex)
            {
                // An exception from the check or from clearing the filters cancels the delete.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { form.Freeze(false); Memory.ReleaseComObject(form); }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                API.Documents.QualityControl.TestProperty.ITestProperty udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_TestPrp);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // After a load the form returns to OK mode, so values written by
                // LoadToFormAfterLoad do not mark it as changed; view mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // This after-load handler cancels nothing and only reports the error in the status
                // bar.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { form.Freeze(false); Memory.ReleaseComObject(form); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == Udo.FormCodes.QualityControl.DORBEFEN_TestPrp;
        }
    }
}
