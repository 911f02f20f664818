/*
 * Handles the add, update, delete and load data events of the "DORBEFEN_Reason" form. Each event
 * builds a reason document through UdoFactoryClass, fills it from the form with LoadFromForm, and
 * lets it validate or refresh the form. Before-events cancel the action through
 * SetBubbleEvent(false, message) when validation fails or an exception occurs. The load and
 * after-update handlers report errors on the status bar instead. Update is split across two
 * events: OnFormDataUpdateBefore keeps the document and form in tempUdo and tempForm, and
 * OnFormDataUpdateAfter writes the document back and releases the form, so the two must run in
 * that order.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Tools.LanguageTools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using CylaLia.ProcessForce.CostAccounting.Documents.CostGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    class ReasonDataEventHandler : ApplicationDataEvent
    {
        public ReasonDataEventHandler()
        {
        }

        /// <summary>
        /// Checks a new reason before it is saved. The form is frozen while the document loads from
        /// it and LoadToFormBeforeAdd runs. A false result cancels the add, and the message carries
        /// the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);


                // A fresh document is created on every call, so no document state carries over
                // between adds.
                IReason reason = UdoFactoryClass.CreateDocument("", ObjectTypes.doReason);
                (reason as UIUDOBean).LoadFromForm(form);
                if (!(reason as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                            reason.ErrorDescription));
            }
            catch (Exception e)
            {
                // Any exception also cancels the add. Its message goes into the cancel text and is
                // registered with ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, threadSecurity: true, exception: e);
            }

            finally
            {
                // Unfreezing here keeps the form from staying frozen when validation throws. The
                // form is released right after, so it must not be used past this point.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }

        /// <summary>
        /// After an add, blanks the group code, group name, group remarks and in-use user data
        /// sources, leaving those fields empty on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var userDataSourceGroupCode = userDataSources.Item("RnGrCodDs");
            var userDataSourceGroupName = userDataSources.Item("RnGrNamDs");
            var userDataSourceGroupRemarks = userDataSources.Item("RnGrRmkDs");
            var userDataSourceInUse = userDataSources.Item("RnUseDs");
            try
            {
                form.Freeze(true);
                userDataSourceGroupCode.ValueEx = "";
                userDataSourceGroupName.ValueEx = "";
                userDataSourceGroupRemarks.ValueEx = "";
                userDataSourceInUse.ValueEx = "";
            }
            finally
            {
                // Releases run in reverse order of acquisition, so each item data source goes
                // before the collections and form it came from.
                form.Freeze(false);
                Memory.ReleaseComObject(userDataSourceInUse);
                Memory.ReleaseComObject(userDataSourceGroupRemarks);
                Memory.ReleaseComObject(userDataSourceGroupName);
                Memory.ReleaseComObject(userDataSourceGroupCode);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The document created in OnFormDataUpdateBefore and reused by OnFormDataUpdateAfter. Each
        /// update replaces it, and nothing sets it back to null.
        /// </summary>
        IReason tempUdo;
        /// <summary>
        /// The form of the update in progress. It is set in the before event, then released and set
        /// to null in the after event or when the update is cancelled.
        /// </summary>
        SAPbouiCOM.Form tempForm;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A form left over from an earlier update whose after event did not run is
                // released before being overwritten.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.doReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // When validation fails, the update is cancelled and the kept form is released and
                // cleared at once.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }


            }

            catch (Exception e)
            {

                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                // The null check matters because tempForm was cleared above. If reading
                // CurrentForm throws, tempForm is still null here.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
                ExceptionHandler.RegisterError(e.Message, threadSecurity: true, exception: e);
            }

        }

        /// <summary>
        /// Relies on OnFormDataUpdateBefore having set tempUdo and tempForm for the same update.
        /// LoadToForm writes the document's data back onto that form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }

            catch (Exception e)
            {
                tempForm.Freeze(false);

                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, threadSecurity: true, exception: e);
            }
            finally
            {
                // Every path releases and clears the form, which ends the state shared with the
                // before event.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }


        }

        /// <summary>
        /// Lets the delete go ahead only when the reason document built from the form reports
        /// CanDelete. Otherwise the delete is cancelled with a translated message. When deletion is
        /// allowed, the group and in-use user data sources are cleared first.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IReason reason = UdoFactoryClass.CreateDocument("", ObjectTypes.doReason);
                (reason as UIUDOBean).LoadFromForm(form);
                if (!reason.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    // The inner finally releases these data source objects even if a ValueEx
                    // assignment throws. The outer catch then cancels the delete.
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var userDataSourceGroupCode = userDataSources.Item("RnGrCodDs");
                    var userDataSourceGroupName = userDataSources.Item("RnGrNamDs");
                    var userDataSourceGroupRemarks = userDataSources.Item("RnGrRmkDs");
                    var userDataSourceInUse = userDataSources.Item("RnUseDs");
                    try
                    {
                        userDataSourceGroupCode.ValueEx = "";
                        userDataSourceGroupName.ValueEx = "";
                        userDataSourceGroupRemarks.ValueEx = "";
                        userDataSourceInUse.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSourceInUse);
                        Memory.ReleaseComObject(userDataSourceGroupRemarks);
                        Memory.ReleaseComObject(userDataSourceGroupName);
                        Memory.ReleaseComObject(userDataSourceGroupCode);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, threadSecurity: true, exception: e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the document is filled from the form and LoadToFormAfterLoad
        /// adjusts the form from it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IReason reason = UdoFactoryClass.CreateDocument("", ObjectTypes.doReason);
                (reason as UIUDOBean).LoadFromForm(form);
                (reason as UIUDOBean).LoadToFormAfterLoad(form);

                // A form in view mode keeps that mode. Any other mode, for example update mode, is
                // set to OK mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, threadSecurity: true, exception: e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);

            }

        }

        /// <summary>
        /// Limits this handler to data events whose FormTypeEx equals "DORBEFEN_Reason".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Reason";
        }
    }
}
