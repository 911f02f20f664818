/*
 * Runs validation and reload logic around SAP Business One data events on forms of type
 * DORBEFEN_Allergen, a check that HandleEvent makes. Before an add, update or delete, it builds an
 * allergen document from the form. If validation fails or anything throws, it shows a status bar
 * error and calls SetBubbleEvent(false) to cancel the operation. An update spans two events: the
 * before handler stores the form and document in tempForm and tempUdo, and the after handler reads
 * them back, so it depends on the before handler having run first. After a load, the document is
 * read from the form and written back into it.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    internal partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        public AllergenDataEventHandler()
        {
        }

        /// <summary>
        /// Validates a new allergen record before SAP adds it, and cancels the add when
        /// LoadToFormBeforeAdd reports a failure.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while its data is read and written;
                    // the finally block unfreezes it on every path, including the early returns.
                    form.Freeze(true);
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Allergen) as IAllergen;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // A false result means the document rejected the data, and its
                    // ErrorDescription holds the reason shown to the user.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { udo.ErrorDescription });
                        // Clearing the bubble event stops SAP from carrying out the add.
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the inner try reach here and are rethrown unchanged, such
                // as reading CurrentForm or the unfreeze in finally.
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add and delete, this handler does not freeze the form, and it keeps the form and
        /// document in fields instead of locals.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // OnFormDataUpdateAfter reuses these fields, so they must be set here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Allergen) as IAllergen;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or validating the document also cancels the update.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
        }

        /// <summary>
        /// Writes the document kept by the before handler back into the form, then sets the "Load"
        /// user data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Errors from creating the data source are swallowed, for example when an
                    // earlier update already added it, so the rest of the handler still runs.
                    this.tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }

                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen on both the success path and the error path.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // An error here is only reported, because the update has already been carried
                    // out.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // The value is set in its own try, so a missing data source is ignored.
                    this.tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Refuses the delete when the document's CanDelete check fails, using the same freeze,
        /// report and cancel pattern as the add handler.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Allergen) as IAllergen;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // CanDelete runs on a document filled from the form's current contents.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { udo.ErrorDescription });
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    return;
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
        /// Nothing runs after a delete.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing runs before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Refreshes the form from a document built from its own just-loaded contents.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Allergen) as IAllergen;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // Unless the form is view-only, it is set to OK mode, so the loaded record is
                    // shown as unchanged.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // A load error is only reported, without cancelling, and the finally block
                    // still unfreezes the form.
                    return;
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
        /// Decides whether this handler receives an event: it returns true only when the event
        /// comes from the DORBEFEN_Allergen form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only the form type DORBEFEN_Allergen is handled, so data events from other forms
                // are passed over.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
