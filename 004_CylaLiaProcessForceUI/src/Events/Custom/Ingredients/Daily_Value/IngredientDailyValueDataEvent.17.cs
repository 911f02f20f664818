/*
 * Runs the business-rule checks for the ingredient daily value master data form around its add,
 * update, delete and load data events. Each handler asks UdoFactoryClass for a fresh
 * IIngredientDailyValueMasterData object, fills it from the form with LoadFromForm and then calls
 * a check or reload method on it. A failed check or a caught exception shows a status bar message
 * and, for add, update and delete, calls SetBubbleEvent(false). Update is split over two calls
 * that share the tempUdo and tempForm fields, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Configuration;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using System;
using global::CylaLia.ProcessForce.API.Documents.Ingredients;
using global::CylaLia.ProcessForce.API.Core.Factory;
using global::CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    /// <summary>
    /// Wires this handler to data events from forms of type DORBEFEN_IdgDV.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgDV")]
    partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public IngredientDailyValueDataEvent()
        {
        }

        /// <summary>
        /// Freezes the form, builds a master data object from its current values and lets
        /// LoadToFormBeforeAdd check the record before it is added. On a false result the object's
        /// ErrorDescription is shown and SetBubbleEvent(false) is called.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var master = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                    master.LoadFromForm(form);

                    if (!master.LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", master.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Runs on every path, including the early return and the catch, so the form is
                    // always unfrozen when this handler exits.
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Unfreezes the form once more after the add has been processed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        /// <summary>
        /// Holds the object built in OnFormDataUpdateBefore so OnFormDataUpdateAfter can write it
        /// back to the form. It stays null until the first update.
        /// </summary>
        IIngredientDailyValueMasterData tempUdo;
        /// <summary>
        /// Holds the form seen in OnFormDataUpdateBefore. OnFormDataUpdateAfter uses this field
        /// instead of its own businessObjectInfo.CurrentForm.
        /// </summary>
        SAPbouiCOM.Form tempForm;

        /// <summary>
        /// Unlike the add and delete handlers, this one does not freeze the form. It stores the
        /// form and the loaded object in the shared fields for the after-update step.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                    tempUdo.LoadFromForm(tempForm);

                    if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }

                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {

                throw;
            }

        }

        /// <summary>
        /// Reuses the form and object stored by OnFormDataUpdateBefore and writes the object back
        /// to the form with LoadToForm. If that fails, the form is unfrozen, the error is shown and
        /// logged, and the Load value is not set.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                try
                {
                    // Adds a one-character numeric user data source named Load. Any exception from
                    // adding it is swallowed, so the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                    // Ignored
                }

                try
                {

                    tempUdo.LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);

                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    return;

                }

                try
                {
                    // Sets Load to "1" only after LoadToForm succeeds. Errors here are ignored as
                    // well.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                    // Ignored
                }

            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Freezes the form and asks CanDelete whether the loaded record may be removed. On a false
        /// result or an exception, the delete error is shown and SetBubbleEvent(false) is called.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var master = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                    master.LoadFromForm(form);

                    if (!master.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", master.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Reloads the form after a record is displayed. It reads the values into a new object and
        /// writes them back with LoadToForm, so the object's own rules fill the form. Errors are
        /// shown and logged, but SetBubbleEvent is not called here.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    var master = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;

                    master.LoadFromForm(form);

                    master.LoadToForm(form);

                    // Forms in view mode stay in view mode. Any other mode becomes OK mode after
                    // the reload.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {

                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Returns true only when the form's FormTypeEx is exactly DORBEFEN_IdgDV, the same type
        /// named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
        }
    }
}
