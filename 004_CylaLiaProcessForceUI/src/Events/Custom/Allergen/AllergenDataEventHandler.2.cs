/*
 * Handles SAP Business One form data events for the allergen form. Before an add, update or
 * delete, it builds an allergen document object from the form's current values and lets that
 * object validate or adjust them. It cancels the event with a status-bar error when the object
 * refuses or throws. After a load, it rebuilds the object and writes it back to the form. Update
 * is split across two calls that share the tempForm and tempUdo fields: the before-handler fills
 * them and the after-handler reuses them, so the after-handler relies on the before-handler having
 * run first.
 */
using CylaLia.Core.Base;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Allergen")]
    internal partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        public AllergenDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while values are read and written.
                    // The finally block unfreezes it on every path, including a cancelled add.
                    form.Freeze(true);

                    // A fresh allergen object comes from the factory with an empty key, and
                    // LoadFromForm fills it from the form. LoadToFormBeforeAdd returns false when
                    // the add must not proceed, leaving the reason in ErrorDescription.
                    IAllergen udoBean = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udo_Allergen) as IAllergen);
                    (udoBean as UIUDOBean).LoadFromForm(form);
                    if (!(udoBean as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udoBean.ErrorDescription);
                        // SetBubbleEvent(false) is what cancels the add; the status-bar message
                        // only reports it.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    // An exception also cancels the add, after the message is shown and the error
                    // is registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception) { throw; }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // These are stored in fields rather than locals because OnFormDataUpdateAfter
                    // reuses the same form and object once the update has been written.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udo_Allergen) as IAllergen);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // A false result cancels the update and shows ErrorDescription. Unlike the add
                    // and delete paths, the form is not frozen here.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Add fails when the form already has a "Load" user data source, for example
                    // from an earlier update of the same form. The empty catch ignores that, so
                    // the later Item lookup finds the existing source.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }

                // Writes the object captured before the update back to the form, and unfreezes the
                // form on both the success and the error path.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception exc)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                }

                try
                {
                    // Sets "Load" to "1" only after the form has been refreshed; any failure here
                    // is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IAllergen udoBean = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udo_Allergen) as IAllergen);
                    (udoBean as UIUDOBean).LoadFromForm(form);
                    // CanDelete decides from the form's values whether the allergen may be
                    // removed. A false result cancels the delete and shows ErrorDescription.
                    if (!udoBean.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udoBean.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception) { throw; }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception) { throw; }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IAllergen udoBean = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udo_Allergen) as IAllergen);
                    (udoBean as UIUDOBean).LoadFromForm(form);
                    (udoBean as UIUDOBean).LoadToForm(form);
                    // After the round trip the form is switched to OK mode so it shows as
                    // unchanged, but a form in view mode keeps that mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception exc)
                {
                    // Unlike the before-handlers, a load error does not call SetBubbleEvent; it is
                    // only shown and registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception) { throw; }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Events are handled only for forms whose FormTypeEx equals "DORBEFEN_Allergen"
                // exactly; the comparison is ordinal and case-sensitive.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
            }
            catch (Exception) { throw; }
        }
    }
}
