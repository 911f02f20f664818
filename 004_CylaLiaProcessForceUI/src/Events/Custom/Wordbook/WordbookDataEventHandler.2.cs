/*
 * Handles data events for forms of type DORBEFEN_Wordbook by copying each form into a newly
 * created wordbook document through LoadFromForm. The before add, before update and before delete
 * handlers check that document. When a check fails or throws, they show a status bar error and
 * cancel the operation. The after load and after update handlers write document values back into
 * the form. An update spans two calls: the before handler stores the form and document in the
 * tempForm and tempUdo fields, and the after handler reuses them, so the before handler must run
 * first for the same update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Wordbook;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    internal partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        public WordbookDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before a new wordbook is saved. LoadToFormBeforeAdd both decides whether the add
        /// may go ahead and writes its values into the form before the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form redrawing while fields are rewritten. The finally
                    // block unfreezes it even when an exception is caught or rethrown.
                    oForm.Freeze(true);

                    IWordbook ioWordbook = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WordBook) as IWordbook;

                    //Save disposition from form to udo:
                    (ioWordbook as UIUDOBean).LoadFromForm(oForm);

                    //Save udo automatic fileds to form:

                    if (!(ioWordbook as UIUDOBean).LoadToFormBeforeAdd(oForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", new object[] { ioWordbook.ErrorDescription });
                        // Setting the bubble flag to false cancels the pending add, so nothing is
                        // saved when the document rejects the form.
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", new object[] { e.Message });
                    SetBubbleEvent(false);
                }
                finally
                {
                    oForm.Freeze(false);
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
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals because OnFormDataUpdateAfter needs this same
                // form and document once the save is done.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WordBook) as IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError",
                                                       new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError",
                                                       new object[] { e.Message });
                // Any failure while building or checking the document also cancels the update.
                // Unlike add and delete, this path never freezes the form.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document prepared before the update back into the form. Errors are only
            // reported here, because the update has already taken place.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError",
                                                       new object[] { e.Message });
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = businessObjectInfo.CurrentForm;

                try
                {
                    oForm.Freeze(true);

                    IWordbook ioWordbook = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WordBook) as IWordbook;

                    //Save disposition from form to udo:
                    (ioWordbook as UIUDOBean).LoadFromForm(oForm);

                    // CanDelete decides whether the loaded wordbook may be removed. A false result
                    // cancels the delete and shows the document's ErrorDescription.
                    if (!ioWordbook.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", new object[] { ioWordbook.ErrorDescription });
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", new object[] { e.Message });
                    SetBubbleEvent(false);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;

                try
                {
                    oForm.Freeze(true);

                    IWordbook ioWordbook = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WordBook) as IWordbook;

                    //Save disposition from form to udo:
                    (ioWordbook as UIUDOBean).LoadFromForm(oForm);

                    //Save udo automatic fileds to form:
                    (ioWordbook as UIUDOBean).LoadToForm(oForm);

                    // LoadToForm writes into the form, so the mode is set back to OK afterwards. A
                    // form in view mode keeps that mode.
                    if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        oForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (System.Exception e)
                {
                    // An after event has nothing left to cancel, so a load error is only shown and
                    // the bubble flag is left untouched.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", new object[] { e.Message });
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Limits this handler to the wordbook form type. Data events from any other form
                // return false here and are not passed to the methods above.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
