/*
 * Handles data events of SAP Business One forms whose FormTypeEx is "DORBEFEN_Wordbook". Each
 * handler builds a new Wordbook document through the UDO factory and fills it from the current
 * form. The before-add, before-update and before-delete handlers then run a check; if the check
 * fails or anything throws, they show a status-bar error and call SetBubbleEvent(false) to cancel
 * the operation. The update pair shares the form and document through the tempForm and tempUdo
 * fields, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Wordbook;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        public WordbookDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is read outside the inner try so that the finally block can always
                // unfreeze it.
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suspends redraw while the document reads and writes many form
                    // items.
                    tempForm.Freeze(true);
                    // If the factory result is not an IWordbook, the as cast yields null and the
                    // next call throws; the catch below then reports the error and cancels the
                    // add.
                    IWordbook udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Wordbook) as IWordbook;

                    (udo as UIUDOBean).LoadFromForm(tempForm);

                    // LoadToFormBeforeAdd returns false to reject the add, and the reason is read
                    // from ErrorDescription.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", udo.ErrorDescription);
                        // Without this call SAP would go on to save the rejected record.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", e.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }

            catch (Exception)
            {
                // Exceptions from outside the inner handler, such as reading CurrentForm or
                // unfreezing the form, reach the caller unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike add and delete, this handler does not freeze the form, and it keeps the form and
        /// document in fields for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Wordbook) as IWordbook;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", e.Message);
                SetBubbleEvent(false);
            }
        }


        /// <summary>
        /// If no before-update ran first, tempUdo is null; the exception is caught and only
        /// reported, since an after event cannot cancel anything.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", e.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IWordbook udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Wordbook) as IWordbook;
                    (udo as UIUDOBean).LoadFromForm(tempForm);

                    // CanDelete decides whether the record may be removed, and a false result
                    // cancels the delete.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", e.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Copies the loaded record from the form into a document and writes it back, which lets
        /// the document adjust the form's contents.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IWordbook udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Wordbook) as IWordbook;
                    (udo as UIUDOBean).LoadFromForm(tempForm);
                    (udo as UIUDOBean).LoadToForm(tempForm);
                    // LoadToForm has just written to the form, so this marks the form as unchanged
                    // with OK mode; a form in view mode keeps its mode.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // No SetBubbleEvent call here, because the load has already happened.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", e.Message);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Only events from forms of type DORBEFEN_Wordbook reach the methods above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) { return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook"; }
    }
}
