/*
 * Handles data events of the quality plan form in the SAP Business One UI. Before an add, update
 * or delete, it builds a quality plan object from the form and lets that object check or prepare
 * the data. When a check fails or an exception is thrown, it cancels the action through
 * SetBubbleEvent(false, ...) with a translated message. After a load or update, it writes object
 * data back onto the form and sets the form mode. OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter, because the latter reads the class-level tempForm and tempUdo it stores
 * and ends the freeze it leaves in place on success.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    partial class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        public QualityPlanDataEventHandler()
        {
        }

        /// <summary>
        /// Builds a new quality plan from the current form contents, then asks it through
        /// LoadToFormBeforeAdd to prepare the form; a false result cancels the add and puts the
        /// object's ErrorDescription into the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                IQualityPlan tempUdo = (IQualityPlan)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);

                if (false == (tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));

                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, and it is registered with the error handler
                // as well as shown to the user.
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block unfreezes and releases the form on every path, including after
                // a cancelled add.
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource tempDataSource = tempForm.DataSources;
            SAPbouiCOM.UserDataSources tempUserDataSources = ((SAPbouiCOM.UserDataSources)(tempDataSource.UserDataSources));
            try
            {
                tempForm.Freeze(true);
            }
            catch
            {
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempUserDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }


        /// <summary>
        /// Stores the form and a quality plan built from it in the class-level tempForm and tempUdo
        /// so OnFormDataUpdateAfter can reuse them. On success the form stays frozen until that
        /// handler unfreezes it, while a false LoadToFormBeforeUpdate or an exception cancels the
        /// update and unfreezes the form here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = (IQualityPlan)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);

                if (false == (tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// The first step writes the stored tempUdo back onto the stored tempForm and ends the
        /// freeze left by OnFormDataUpdateBefore; errors in it are shown on the status bar and
        /// logged, and the second step still runs.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = null;
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            // The second step works on the event's own form and acts only when the update
            // succeeded: it switches the form to OK mode and sets the "Load" user data source to
            // "1".
            currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                if (businessObjectInfo.ActionSuccess)
                {
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    try
                    {
                        currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        // If reading "Load" throws, the data source is treated as absent, so it is
                        // added as a short number of length 5 and then set.
                        currentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }

                }
            }
            finally
            {
                // This block has no catch, so an exception here still unfreezes the form but
                // passes on to the caller.
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Cancels the delete with a translated message when the quality plan loaded from the form
        /// returns anything but true from CanDelete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource tempDataSource = null;
            SAPbouiCOM.UserDataSources tempUserDataSources = null;
            try
            {
                tempForm.Freeze(true);

                IQualityPlan tempUdo = (IQualityPlan)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (true != tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // Returning here still runs the finally block, so the form is unfrozen and
                    // released.
                    return;
                }

                tempDataSource = tempForm.DataSources;
                tempUserDataSources = ((SAPbouiCOM.UserDataSources)(tempDataSource.UserDataSources));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempUserDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempDataSource);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }


        /// <summary>
        /// After a record loads, the quality plan is rebuilt from the form and LoadToFormAfterLoad
        /// writes its data back. The form is then put into OK mode unless it is in view mode, which
        /// is left unchanged.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                {
                    IQualityPlan tempUdo = (IQualityPlan)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan);
                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                    (tempUdo as API.Core.UIUDOBean).LoadToFormAfterLoad(tempForm);

                    if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                }
            }
            catch (Exception ex)
            {
                // Unlike the before handlers, this one does not call SetBubbleEvent; load errors
                // are only shown on the status bar and logged.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts every handler in this class to forms of type DORBEFEN_QualityPlan.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QualityPlan";

        }

    }
}
