/*
 * Handles data events of the allergen form. Before an add, update or delete, it builds an allergen
 * document from the form's contents and lets that document validate. If validation fails or an
 * exception is thrown, it cancels the event by passing false to SetBubbleEvent. After a load or an
 * update, the document rebuilt from the form writes its data back to the form. Update is split
 * across two calls: OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo,
 * and OnFormDataUpdateAfter reuses them. It therefore relies on the before-update call having run
 * first.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        public AllergenDataEventHandler() { }

        [Log(AttributePriority = 1)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The new document is used through two casts: as IAllergen for
                    // ErrorDescription and as UIUDOBean for moving data to and from the form. If a
                    // cast yields null, the NullReferenceException lands in the catch below and
                    // the add is cancelled.
                    IAllergen udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // A false result from LoadToFormBeforeAdd rejects the add. The document's
                    // ErrorDescription is shown and bubbling is switched off so the add does not
                    // go ahead.
                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception also blocks the add, after the message is shown on the status
                    // bar and registered with the exception handler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception) { throw; }
        }

        [Log(AttributePriority = 1)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception) { throw; }
        }

        [Log(AttributePriority = 1)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields because OnFormDataUpdateAfter reads
                // them from there rather than from its own event info.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                // Unlike add and delete, this path does not freeze the form. A false result from
                // LoadToFormBeforeUpdate cancels the update and shows the document's
                // ErrorDescription.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // An exception cancels the update in the same way as a failed validation.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        [Log(AttributePriority = 1)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a one-field user data source named "Load". Any exception from the add
                    // is swallowed, so the rest of the handler still runs when the source cannot
                    // be added.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception) { };

                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                try
                {
                    // Sets "Load" to "1" after the write-back; a failure is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception) { };
            }
            catch (Exception) { throw; }
        }

        [Log(AttributePriority = 1)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IAllergen udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // CanDelete decides whether the delete proceeds. When it returns false, the
                    // document's ErrorDescription is shown and bubbling is switched off.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception) { throw; }
        }

        [Log(AttributePriority = 1)]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception) { throw; }
        }

        [Log(AttributePriority = 1)]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception) { throw; }
        }

        [Log(AttributePriority = 1)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Reads the freshly loaded form into a new document and writes it straight
                    // back, so the form shows the document's view of the data.
                    IAllergen udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                    // The mode is reset to OK unless the form is in view mode, so a form opened in
                    // view mode stays read-only.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are reported but not cancelled, since the load has already
                    // happened.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception) { throw; }
        }

        [Log(AttributePriority = 1)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_Allergen" are handled by this class. Data events from any
            // other form are passed over.
            try
            { return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen"; }
            catch (Exception) { throw; }
        }
    }
}
