/*
 * Handles data events on forms whose type is "DORBEFEN_Reason". Each handler builds a Reason
 * document of type DORBEFEN_OQUA through UdoFactoryClass, fills it from the form with
 * LoadFromForm, and lets it validate or write back to the form. A failed check or an exception in
 * the before-add, before-update or before-delete handler cancels the action with
 * SetBubbleEvent(false, message). The update handlers share the class-level tempForm and tempUdo,
 * so OnFormDataUpdateAfter depends on OnFormDataUpdateBefore having run first for the same update.
 * COM objects taken from the form are handed to Memory.ReleaseComObject once they are no longer
 * needed.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using CylaLia.ProcessForce.API.ItemGroups;
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.Core.UI.Menu;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    partial class ReasonDataEventHandler : ApplicationDataEvent
    {
        #region Events
        public ReasonDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before the add is committed. A false return from LoadToFormBeforeAdd cancels the
        /// add with the document's ErrorDescription in the translated message, and an exception
        /// cancels it with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    // A new document is built on each call, with an empty first argument, and then
                    // loaded from the form's current values.
                    IReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQUA);

                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",tempUdo.ErrorDescription));
                    }
                }
                catch(Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    // After the add is cancelled, the exception is also registered, so the user
                    // sees the message and the error is recorded.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // This finally block unfreezes and releases the form on every path, including
                    // when Freeze(true) itself throws, because that call sits inside the inner
                    // try.
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }catch(Exception ex){
                // The bare throw rethrows the original exception with its stack trace kept, so
                // outer failures reach the caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// After a successful add, this clears the four user data sources so the fields bound to
        /// them start empty for the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = null;
            SAPbouiCOM.DataSource tempDataSource = null;
            SAPbouiCOM.UserDataSources tempUserDataSources = null;

            SAPbouiCOM.UserDataSource tempUserDataSourceCode = null;
            SAPbouiCOM.UserDataSource tempUserDataSourceName = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempDataSource = tempForm.DataSources;
                tempUserDataSources = tempDataSource.UserDataSources;

                // These lookups run before the inner try. If one fails, the Freeze and the
                // releases are skipped and the exception goes to the outer rethrow.
                tempUserDataSourceCode = tempUserDataSources.Item("RnGrCodDs");
                tempUserDataSourceName = tempUserDataSources.Item("RnGrNamDs");
                var tempUserDataSourceRemarks = tempUserDataSources.Item("RnGrRmkDs");
                var tempUserDataIsUsed = tempUserDataSources.Item("RnUseDs");
                try
                {
                    tempForm.Freeze(true);
                    tempUserDataSourceCode.ValueEx = "";
                    tempUserDataSourceName.ValueEx = "";
                    tempUserDataSourceRemarks.ValueEx = "";
                    tempUserDataIsUsed.ValueEx = "";
                }
                finally
                {
                    tempForm.Freeze(false);
                    // The COM objects are released in the reverse order in which they were
                    // obtained: the children first, the form last.
                    Memory.ReleaseComObject(tempUserDataIsUsed);
                    Memory.ReleaseComObject(tempUserDataSourceRemarks);
                    Memory.ReleaseComObject(tempUserDataSourceName);
                    Memory.ReleaseComObject(tempUserDataSourceCode);
                    Memory.ReleaseComObject(tempUserDataSources);
                    Memory.ReleaseComObject(tempDataSource);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Stores the form and the new document in class-level fields instead of locals, and does
        /// not release them, because OnFormDataUpdateAfter reuses both after the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQUA);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false return from LoadToFormBeforeUpdate cancels the update and reports the
                // document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch(Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the state of the document prepared in OnFormDataUpdateBefore back to the form.
        /// Freeze(false) is called on both the success path and the error path.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already happened at this point, so an error is only shown on the
                // status bar and registered; nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Before a delete, this asks the loaded document whether it can be deleted. If CanDelete
        /// returns false, the delete is cancelled with a translated message. Otherwise the same
        /// four user data sources are cleared and the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = null;
            SAPbouiCOM.DataSource tempDataSource = null;
            SAPbouiCOM.UserDataSources tempUserDataSources = null;

            SAPbouiCOM.UserDataSource tempUserDataSourceCode = null;
            SAPbouiCOM.UserDataSource tempUserDataSourceName = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQUA);

                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        // These data sources are obtained only on the permitted path, so a refused
                        // delete touches no COM objects other than the form.
                        tempDataSource = tempForm.DataSources;
                        tempUserDataSources = tempDataSource.UserDataSources;

                        tempUserDataSourceCode = tempUserDataSources.Item("RnGrCodDs");
                        tempUserDataSourceName = tempUserDataSources.Item("RnGrNamDs");
                        var tempUserDataSourceRemarks = tempUserDataSources.Item("RnGrRmkDs");
                        var tempUserDataIsUsed = tempUserDataSources.Item("RnUseDs");
                        try
                        {
                            tempUserDataSourceCode.ValueEx = "";
                            tempUserDataSourceName.ValueEx = "";
                            tempUserDataSourceRemarks.ValueEx = "";
                            tempUserDataIsUsed.ValueEx = "";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(tempUserDataIsUsed);
                            Memory.ReleaseComObject(tempUserDataSourceRemarks);
                            Memory.ReleaseComObject(tempUserDataSourceName);
                            Memory.ReleaseComObject(tempUserDataSourceCode);
                            Memory.ReleaseComObject(tempUserDataSources);
                            Memory.ReleaseComObject(tempDataSource);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including one thrown by CanDelete, cancels the delete and is
                    // registered.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch(Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, this rebuilds the document from the form and lets
        /// LoadToFormAfterLoad fill in the rest of the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQUA);

                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                    // A form in any mode other than view mode is set back to OK mode, so values
                    // written by LoadToFormAfterLoad do not leave the record marked as modified.
                    // View mode is left as it is.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are only displayed and registered. The load event is not
                    // cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Limits these handlers to forms whose type is "DORBEFEN_Reason", matching the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This is an exact, case-sensitive comparison against the same form type that the
                // EnableEvent attribute names.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Reason";
            }
            catch(Exception ex)
            {
                throw;
            }
        }
        #endregion



    }
}
