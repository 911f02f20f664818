/*
 * Validates and refreshes ingredient template documents as a form of type DORBEFEN_IgdTmpl is
 * added, updated, deleted or loaded. Each handler builds a fresh IIngredientTemplate through the
 * UDO factory, fills it from the form with LoadFromForm, then checks it or writes it back. A
 * failed check shows a status bar message and calls SetBubbleEvent(false), which stops the
 * operation. The update pair shares the tempForm and tempUdo fields, so OnFormDataUpdateAfter
 * relies on OnFormDataUpdateBefore having run first on the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal partial class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Checks the document before it is added; a false result from LoadToFormBeforeAdd, or any
        /// exception, cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in the field so the catch block below can still unfreeze the form.
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // On success the form stays frozen here and is only released in
                    // OnFormDataAddAfter; every failure path unfreezes it right away.
                    tempForm.Freeze(true);

                    IIngredientTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdTmpl) as IIngredientTemplate;
                    ((UIUDOBean)(udo)).LoadFromForm(tempForm);

                    if (!((UIUDOBean)(udo)).LoadToFormBeforeAdd(tempForm))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        // Cancelling the event means the add-after handler will not run, so the
                        // form has to be unfrozen here.
                        SetBubbleEvent(false);
                        tempForm.Freeze(false);
                    }
                }
                catch (System.Exception exp)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exp.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exp.Message, true, exp);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Releases the freeze left on by OnFormDataAddAfter's before-event, then redraws
                // the form.
                businessObjectInfo.CurrentForm.Freeze(false);
                businessObjectInfo.CurrentForm.Update();
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the add path, this does not freeze the form; it only validates and keeps the form
        /// and document for the after-event.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    // Kept in tempUdo so OnFormDataUpdateAfter writes this same document back
                    // rather than reading the form again.
                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdTmpl) as IIngredientTemplate;
                    ((UIUDOBean)(tempUdo)).LoadFromForm(tempForm);

                    if (!((UIUDOBean)(tempUdo)).LoadToFormBeforeUpdate(tempForm))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception exp)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exp.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exp.Message, true, exp);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the document prepared in OnFormDataUpdateBefore back to the form, using the
        /// shared tempForm and tempUdo.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any exception from Add is ignored, so a form that already has the Load
                    // source still reaches the value assignment below.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch
                { }

                try
                {
                    ((UIUDOBean)(tempUdo)).LoadToForm(tempForm);
                    // Unfrozen on both the success and failure paths.
                    tempForm.Freeze(false);
                }
                catch (System.Exception exp)
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exp.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exp.Message, true, exp);
                }

                try
                {
                    // Set only after LoadToForm has run or failed; a failure to set it is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch { }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Allows the delete only when CanDelete returns true; any exception also blocks it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IIngredientTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdTmpl) as IIngredientTemplate;
                    ((UIUDOBean)(udo)).LoadFromForm(form);

                    if (!udo.CanDelete())
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception exp)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exp.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exp.Message, true, exp);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Runs whether the delete is allowed, refused or throws, so the form is never
                    // left frozen.
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the loaded record into a document and writes it back to the form, which lets
        /// LoadToForm fill in anything the plain load does not.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdTmpl) as IIngredientTemplate;
                    ((UIUDOBean)(udo)).LoadFromForm(form);
                    ((UIUDOBean)(udo)).LoadToForm(form);

                    // Writing values back can change the form's mode; resetting it to OK mode
                    // shows the record as unchanged, while view mode is left as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception exp)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exp.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exp.Message, true, exp);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx exactly matches the ingredient template form type reach
            // the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
