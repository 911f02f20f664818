/*
 * Handles SAP Business One form data events for the quality plan form. Before an add, update or
 * delete, it builds a quality plan document through UdoFactoryClass, fills it from the form and
 * runs its checks. If a check fails or throws, SetBubbleEvent is called with false and a
 * translated message. After a load or a successful update, the document's values are written back
 * to the form and the form is set to OK mode. The update pair shares the class-level tempForm and
 * tempUdo, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the same form.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.FormEvents.DataEvents;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Tools.FMS;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    partial class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        public QualityPlanDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Checks a new quality plan before it is saved. The form data is loaded into a fresh
        /// document, and LoadToFormBeforeAdd decides whether the add may go on.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            IQualityPlan tempUdo = null;
            try
            {
                tempForm.Freeze(true);
                // The factory result is used through two casts: UIUDOBean for loading to and from
                // the form, and IUDOBean for ErrorDescription.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // A false result makes SetBubbleEvent get false, with the document's
                // ErrorDescription inside the translated add-error message.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",((IUDOBean) tempUdo).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception is handled the same way as a failed check, and the error is also
                // registered with ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form is only unfrozen and released if CurrentForm gave a form.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }

        }

        /// <summary>
        /// After an add, the form is frozen and unfrozen, and its data source objects are released.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            var ds = tempForm.DataSources;
            var uinfo = ds.UserDataSources;
            try
            {
                tempForm.Freeze(true);
            }
            catch
            {
            }
            finally
            {
                // Release runs innermost first: the user data sources, then the data sources
                // collection, then the form.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(uinfo);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(tempForm);
            }

        }

        /// <summary>
        /// Stores the form and a newly built document in the class-level tempForm and tempUdo,
        /// which OnFormDataUpdateAfter reuses. When the check passes, the form stays frozen here
        /// and is unfrozen by OnFormDataUpdateAfter.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                        // When LoadToFormBeforeUpdate returns false, SetBubbleEvent gets false
                        // with the document's ErrorDescription, and the form is unfrozen and
                        // released right away.
                        if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm)){
                            SetBubbleEvent(false,
                                Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                            tempForm.Freeze(false);
                            Memory.ReleaseComObject(tempForm);
                        }
            }
            catch (Exception ex)
            {
                // An exception is handled like a failed check, and the form is also unfrozen and
                // released.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }

        }
        
        /// <summary>
        /// Runs in two stages. First it writes tempUdo back into the tempForm captured before the
        /// update and unfreezes it. Then it works on the event's current form as a separate object.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempFormLocal;
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // Errors here are shown on the status bar rather than passed to SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            tempFormLocal = businessObjectInfo.CurrentForm;
            try
            {
                tempFormLocal.Freeze(true);
                // Only a successful save switches the form to OK mode and sets the "Load" user
                // data source to 1.
                if (businessObjectInfo.ActionSuccess)
                {
                    tempFormLocal.Mode = BoFormMode.fm_OK_MODE;
                    // Item throws when "Load" does not exist. The catch then adds it as a short
                    // number of size 5 and sets it, so the flag is set on either path.
                    try
                    {
                        tempFormLocal.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        tempFormLocal.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        tempFormLocal.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                // Both the event's form and the stored tempForm are released here.
                tempFormLocal.Freeze(false);
                Memory.ReleaseComObject(tempFormLocal);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Builds a document from the form and asks CanDelete. A false result makes SetBubbleEvent
        /// get false with a translated message.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IQualityPlan udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan);
                ((UIUDOBean)udo).LoadFromForm(tempForm);
                if (!((IUDOBean)udo).CanDelete())
                {
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    var ds = tempForm.DataSources;
                    var uinfo = ds.UserDataSources;
                    try
                    {

                    }
                    finally
                    {
                        Memory.ReleaseComObject(uinfo);
                        Memory.ReleaseComObject(ds);
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception during the check also makes SetBubbleEvent get false, and the
                // error is registered.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }

        }

        /// <summary>
        /// After a record loads, the document reads the form, and LoadToFormAfterLoad writes back
        /// into it.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IQualityPlan tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                ((UIUDOBean)tempUdo).LoadToFormAfterLoad(tempForm);
                // View mode is kept; any other mode becomes OK mode, so the loaded record starts
                // with no pending changes.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors go to the status bar only.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx is "DORBEFEN_QualityPlan" are handled here.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_QualityPlan";
            // A null FormTypeEx compares unequal and yields false.
            return result;
        }
    }
}
