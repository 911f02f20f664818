/*
 * Validates and synchronizes ingredient template forms around SAP Business One form data events,
 * only for forms whose FormTypeEx is "DORBEFEN_IgdTmpl". Before add, update or delete, it builds a
 * template object from the form's contents and cancels the operation with SetBubbleEvent(false)
 * when validation returns false or throws. After load or update, it writes the object's data back
 * to the form. The update handlers share state: OnFormDataUpdateBefore stores the form and
 * template object in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so the before
 * handler must run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    partial class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        public IngredientTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form and, when the add passes, leaves it frozen until OnFormDataAddAfter
        /// unfreezes it. It unfreezes here only when the add is cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.tempForm = businessObjectInfo.CurrentForm;
            try
            {
                this.tempForm.Freeze(true);
                // A new template object with an empty key is created, then filled from the form's
                // current values.
                IIngredientTemplate temp = (Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_IgdTmpl) as IIngredientTemplate);
                ((UIUDOBean)temp).LoadFromForm(this.tempForm);

                // A false result means the template rejected the add. Its ErrorDescription is
                // shown on the status bar and the add is cancelled.
                if (!((UIUDOBean)temp).LoadToFormBeforeAdd(this.tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError"
                        , ((IUDOBean)temp).ErrorDescription);
                    base.SetBubbleEvent(false);
                    this.tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
                this.tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Ends the freeze started in OnFormDataAddBefore and redraws the form so the added data
        /// becomes visible.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            businessObjectInfo.CurrentForm.Freeze(false);
            businessObjectInfo.CurrentForm.Update();
        }

        /// <summary>
        /// Unlike the add path, this does not freeze the form. The template object is kept in
        /// tempUdo so the after handler writes back the same instance that passed validation.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = (Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_IgdTmpl) as IIngredientTemplate);
                ((UIUDOBean)this.tempUdo).LoadFromForm(this.tempForm);
                if (!((UIUDOBean)this.tempUdo).LoadToFormBeforeUpdate(this.tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError"
                        , ((IUDOBean)this.tempUdo).ErrorDescription);
                    base.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Runs three independent try blocks, so a failure in one does not skip the others.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates the "Load" user data source on the form. Any exception here is ignored,
                // such as when the source already exists from an earlier update.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (System.Exception)
            {
            }

            try
            {
                ((UIUDOBean)this.tempUdo).LoadToForm(this.tempForm);
                // The form is unfrozen on both the success path and the failure path.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError"
                    , ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // Sets "Load" to "2" once the write-back has been attempted. A failure here is
                // silently ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Freezes the form while it checks whether deletion is allowed. The finally block
        /// unfreezes it whether the check passes, fails or throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IIngredientTemplate temp = (Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_IgdTmpl) as IIngredientTemplate);
                ((UIUDOBean)temp).LoadFromForm(form);
                // When CanDelete returns false, the template's ErrorDescription is shown and the
                // delete is cancelled.
                if (!((IUDOBean)temp).CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError"
                        , ((IUDOBean)temp).ErrorDescription);
                    base.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError"
                    , ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Reads the loaded record from the form into a template object and writes it back, so the
        /// form shows the template's view of the data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IIngredientTemplate temp = (Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_IgdTmpl) as IIngredientTemplate);
                ((UIUDOBean)temp).LoadFromForm(form);
                ((UIUDOBean)temp).LoadToForm(form);

                // After the write-back, the form is set to OK mode, except that view mode is kept
                // as is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError"
                    , ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Limits every handler in this class to forms of type "DORBEFEN_IgdTmpl", matching the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
