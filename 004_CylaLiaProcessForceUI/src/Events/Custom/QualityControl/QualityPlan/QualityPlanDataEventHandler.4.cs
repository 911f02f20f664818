/*
 * Runs the quality plan form's data events: each handler builds a new quality plan object from the
 * form, lets it check or adjust the form, and cancels the action with a translated message when
 * the object refuses or an exception occurs. Every handler freezes the form while it works and
 * releases the COM objects it took. Updates span two calls. The before handler keeps the form and
 * the loaded object in fields, and the after handler writes that object back and releases the
 * form. So the two must run in that order, on the same form.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.BaseTypes;
using CylaLia.Core.UI.Events.Specific;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    partial class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        public QualityPlanDataEventHandler()
        {
        }

        /// <summary>
        /// Before an add, the object reads the form's values and LoadToFormBeforeAdd checks and
        /// prepares them. A false return cancels the add and shows the object's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityPlan udo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception e)
            {
                // Any exception while loading or checking also cancels the add, so a failed load
                // never lets the record be saved. The error is logged through RegisterError as
                // well.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen after an error or a
                // cancelled add.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource ds = form.DataSources;
            SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
            try
            {
                form.Freeze(true);
            }
            catch (Exception)
            {
            }
            finally
            {
                form.Freeze(false);
                // The user data sources and data sources are released before the form they came
                // from.
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Before an update, the form and the object loaded from it are kept in tempForm and
        /// tempUdo for OnFormDataUpdateAfter. The form stays frozen until that handler unfreezes
        /// it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals so OnFormDataUpdateAfter can push the same
                // loaded object back into the same form; the form is released here only if the
                // update is refused.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // When the object refuses the update, the form is unfrozen and released at once so
                // it is not left frozen after the cancelled update.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception e)
            {
                // An exception cancels the update in the same way and also unfreezes and releases
                // the held form.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Finishes the update begun in OnFormDataUpdateBefore by pushing tempUdo back into
        /// tempForm and releasing that form. The update has already happened, so errors here go to
        /// the status bar instead of SetBubbleEvent.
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
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Only a successful update puts the form in OK mode and sets the user data source
                // "Load" to "1".
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws while "Load" does not exist yet, so the first success on a
                        // form goes through the catch. There it creates "Load" as a short number
                        // of size 5 and then sets it.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch (Exception)
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }

            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityPlan udo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // CanDelete alone decides whether the record may go. A false result cancels the
                // delete with a fixed message that carries no error detail.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    SAPbouiCOM.DataSource ds = form.DataSources;
                    SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                    try
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception while loading or checking also cancels the delete, so a record is
                // never deleted when the check could not finish.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the object is rebuilt from the form and LoadToFormAfterLoad
        /// adjusts what the form shows.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityPlan udo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Forms in view mode keep that mode; any other mode is reset to OK, so the loaded
                // record does not appear as changed.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A load cannot be cancelled at this point, so failures are only shown on the
                // status bar and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is "DORBEFEN_QualityPlan" reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QualityPlan";
        }
    }
}
