/*
 * Guards the add, update and delete of Wordbook records on forms of type DORBEFEN_Wordbook, and
 * refreshes the form after a record loads. HandleEvent selects the events. Each Before handler
 * builds a Wordbook document through UdoFactoryClass, fills it from the form and lets it validate.
 * A failed check or any exception shows a status-bar error and calls SetBubbleEvent(false) to stop
 * the operation. The update pair shares tempForm and tempUdo: OnFormDataUpdateBefore sets them and
 * OnFormDataUpdateAfter writes that same document back, so the After handler depends on the Before
 * handler having run for the same update.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Wordbook;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Wordbook")]
    internal partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        public WordbookDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // its fields; the finally block unfreezes it on every path, including when an
                    // exception is thrown.
                    form.Freeze(true);

                    var uiUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otWordbook) as IWordbook;
                    (uiUdo as UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeAdd returns false when the document rejects the form data;
                    // its ErrorDescription becomes the message, and setting the bubble flag to
                    // false cancels the add.
                    if (!(uiUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", uiUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                try
                {
                    // Stored in fields instead of locals because OnFormDataUpdateAfter reuses this
                    // form and document once the update has gone through.
                    tempForm = businessObjectInfo.CurrentForm;

                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otWordbook) as IWordbook;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
                    SetBubbleEvent(false);
                }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
                // Errors here are only shown, with no SetBubbleEvent call, because the update has
                // already been saved by the time this handler runs.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
                }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var uiUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otWordbook) as IWordbook;
                    (uiUdo as UIUDOBean).LoadFromForm(form);
                    // Only CanDelete decides whether the delete goes ahead; unlike add and update,
                    // nothing is written back to the form.
                    if (!uiUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", uiUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // The document is read from the freshly loaded form and then written back, so
                    // any values it derives show up on screen.
                    IWordbook uiUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otWordbook) as IWordbook;
                    (uiUdo as UIUDOBean).LoadFromForm(form);
                    (uiUdo as UIUDOBean).LoadToForm(form);
                    // After LoadToForm writes the values back, the form is set to OK mode so it is
                    // not left looking changed; a form in view mode keeps that mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", exc.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
        }

        public override Boolean HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
                Boolean isCustomType;
                // Only events from forms whose FormTypeEx is exactly DORBEFEN_Wordbook reach the
                // handlers above, and the comparison is case-sensitive.
                isCustomType = businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
                return isCustomType;
        }
    }
}
