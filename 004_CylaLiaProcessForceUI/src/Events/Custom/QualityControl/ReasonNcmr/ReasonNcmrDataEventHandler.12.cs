/*
 * Handles SAP Business One data events for forms of type DORBEFEN_ReasonNcmr, passing each add,
 * update, delete and load through a ReasonNcmr business object built from the form. Each handler
 * creates the object through the factory and fills it from the form with LoadFromForm, then lets
 * it validate the data or write values back. A failure sets the bubble flag to false with a
 * translated message, or shows the message on the status bar, and registers the error with the
 * exception handler. The update pair shares tempForm and tempUdo: the before-event fills them, and
 * the after-event writes the object back and releases the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ReasonNcmr")]
    partial class ReasonNcmrDataEventHandler : ApplicationDataEvent
    {
        public ReasonNcmrDataEventHandler()
        {

        }

        /// <summary>
        /// Before an add, rebuilds the document from the form and lets LoadToFormBeforeAdd check or
        /// adjust it. A false result or any exception cancels the add through SetBubbleEvent, with
        /// the object's ErrorDescription or the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form from redrawing while values are read and written, and
                // the finally block undoes it even on failure.
                form.Freeze(true);
                IReasonNcmr tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    // ErrorDescription is read through the IUDOBean interface and placed into the
                    // AddError message.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form taken from CurrentForm is released here, so it must not be used after
                // the handler returns.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After an add, blanks the four user data sources RnGrCodDs, RnGrNamDs, RnGrRmkDs and
        /// RnUseDs.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            DataSource dataSource = form.DataSources;
            UserDataSources udss = dataSource.UserDataSources;
            // These lookups run outside the try, so a missing data source id throws before the
            // form is frozen.
            UserDataSource itemCode = udss.Item("RnGrCodDs");
            UserDataSource itemName = udss.Item("RnGrNamDs");
            UserDataSource itemDesc = udss.Item("RnGrRmkDs");
            UserDataSource itemUse = udss.Item("RnUseDs");
            try
            {
                form.Freeze(true);
                itemCode.ValueEx = "";
                itemName.ValueEx = "";
                itemDesc.ValueEx = "";
                itemUse.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // COM objects are released in reverse order of acquisition, each data source
                // before the collection and form it came from.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemUse);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemDesc);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemName);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemCode);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udss);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Stores the form and the built document in tempForm and tempUdo so OnFormDataUpdateAfter
        /// can write the same object back. If LoadToFormBeforeUpdate returns false or an exception
        /// occurs, the update is cancelled and tempForm is released and set to null, while tempUdo
        /// keeps the object.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the add and delete handlers, this handler does not release the form on
                // success; OnFormDataUpdateAfter releases it.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Writes the document kept by OnFormDataUpdateBefore back to the form with LoadToForm, so
        /// it depends on that event having set tempForm and tempUdo for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unlike the other handlers, the update pair never freezes the form here, so this
                // call and the one in the catch only unfreeze; finally releases tempForm.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // As an after-event handler, it reports the error on the status bar instead of
                // cancelling through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Setting tempForm to null ends the hand-off that OnFormDataUpdateBefore started.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete on the document returns false; otherwise it blanks the
        /// same four user data sources as OnFormDataAddAfter and lets the delete go on.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReasonNcmr tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // Returning inside the try still runs the outer finally, which unfreezes and
                    // releases the form.
                    return;
                }
                DataSource dataSource = form.DataSources;
                UserDataSources udss = dataSource.UserDataSources;
                UserDataSource itemCode = udss.Item("RnGrCodDs");
                UserDataSource itemName = udss.Item("RnGrNamDs");
                UserDataSource itemDesc = udss.Item("RnGrRmkDs");
                UserDataSource itemUse = udss.Item("RnUseDs");
                // The inner finally releases the data source objects, and the outer finally still
                // handles the form.
                try
                {
                    itemCode.ValueEx = "";
                    itemName.ValueEx = "";
                    itemDesc.ValueEx = "";
                    itemUse.ValueEx = "";
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemUse);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemDesc);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemName);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemCode);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udss);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                }

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError",ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, rebuilds the document from the form and lets LoadToFormAfterLoad
        /// write its values back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReasonNcmr tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode keeps that mode; any other mode is set to OK mode after the
                // values are written back.
                if(form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError",ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Accepts an event only when the form type equals DORBEFEN_ReasonNcmr, the same id that
        /// EnableEvent names on the class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonNcmr";
        }
    }
}
