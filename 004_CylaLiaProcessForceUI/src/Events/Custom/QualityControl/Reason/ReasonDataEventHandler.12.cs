/*
 * Handles the data events of forms of type "DORBEFEN_Reason" by moving data between the form and a
 * reason document created through UdoFactoryClass. Before add, update and delete, the document is
 * filled from the form and can refuse the action, which cancels it through SetBubbleEvent(false,
 * message). After add and before delete, four user data sources are blanked. After load, the
 * document writes values back to the form. An update spans two calls that share the tempUdo and
 * tempForm fields: the before-handler fills them and the after-handler uses and releases them.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;

using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Foundings;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    partial class ReasonDataEventHandler : ApplicationDataEvent
    {
        public ReasonDataEventHandler()
        {
        }
        /// <summary>
        /// Copies the form into a new reason document and lets LoadToFormBeforeAdd decide. A false
        /// result cancels the add, and the message carries the document's ErrorDescription. The
        /// finally block unfreezes and releases the form whether the add passed, was refused or
        /// threw.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReason udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ReasonType);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception error)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", error.Message)); 
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }      
        /// <summary>
        /// After a successful add, clears the group code, group name, group remark and use user
        /// data sources so the added record's values are not left in them.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource groupCodeUds = userDataSources.Item("RnGrCodDs");
            UserDataSource groupNameUds = userDataSources.Item("RnGrNamDs");
            UserDataSource groupRemarkUds = userDataSources.Item("RnGrRmkDs");
            UserDataSource reasonUse = userDataSources.Item("RnUseDs");
            try
            {
                form.Freeze(true);
                // ValueEx is set to an empty string rather than left alone, so all four fields
                // read as blank afterwards.
                groupCodeUds.ValueEx = "";                
                groupNameUds.ValueEx = "";
                groupRemarkUds.ValueEx = "";
                reasonUse.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // Releases run in reverse order of acquisition: each data source first, then its
                // collection, then the form.
                Memory.ReleaseComObject(reasonUse);
                Memory.ReleaseComObject(groupRemarkUds);
                Memory.ReleaseComObject(groupNameUds);
                Memory.ReleaseComObject(groupCodeUds);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// The document and form are stored in fields instead of locals so that
        /// OnFormDataUpdateAfter can reuse them. On a refusal or an exception, the form is released
        /// and the field is nulled so no released COM object stays referenced.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                // Unlike add, delete and load, this handler neither freezes nor releases the form
                // (unless the update is cancelled), because OnFormDataUpdateAfter still needs the
                // same form object after the update.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ReasonType);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception error)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", error.Message));
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(error.Message, true, error);
            }
        }
        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set tempUdo and tempForm for this same update.
        /// LoadToForm writes the document's state back to the form. Freeze(false) runs on both the
        /// success and the error path. The finally clears tempForm so the next update starts
        /// without an old form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            { 
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception error)
            {
                tempForm.Freeze(false);
                // The update is already committed at this point, so the error is only shown on the
                // status bar and is not cancelled through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", error.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }           
        /// <summary>
        /// Refuses the delete when the document's CanDelete returns false, using a fixed message
        /// with no detail. The early return still goes through the outer finally, so the form is
        /// unfrozen and released. Otherwise it blanks the same four user data sources as after an
        /// add, and then the delete proceeds.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReason udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ReasonType);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }

                // The data source objects are released in their own inner finally, while the outer
                // finally handles only the form.
                DataSource dataSource = form.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;
                UserDataSource groupCodeUds = userDataSources.Item("RnGrCodDs");
                UserDataSource groupNameUds = userDataSources.Item("RnGrNamDs");
                UserDataSource groupRemarkUds = userDataSources.Item("RnGrRmkDs");
                UserDataSource reasonUse = userDataSources.Item("RnUseDs");
                try
                {
                    groupCodeUds.ValueEx = "";
                    groupNameUds.ValueEx = "";
                    groupRemarkUds.ValueEx = "";
                    reasonUse.ValueEx = "";
                }
                finally
                {
                    Memory.ReleaseComObject(reasonUse);
                    Memory.ReleaseComObject(groupRemarkUds);
                    Memory.ReleaseComObject(groupNameUds);
                    Memory.ReleaseComObject(groupCodeUds);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception error)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", error.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Rebuilds the document from the loaded form, and LoadToFormAfterLoad pushes its values
        /// back into the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReason udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ReasonType);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Any mode other than view mode is set to OK mode, so the form appears unchanged
                // after loading. View mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception error)
            {
                // As with the update-after handler, the load has already happened, so errors are
                // only reported.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", error.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Matches only forms whose FormTypeEx is exactly "DORBEFEN_Reason", the same string
            // given to EnableEvent. Any other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Reason";            
        }
    }
}
