/*
 * Validates and synchronises the DORBEFEN_Wordbook form with a Wordbook document object around
 * add, update, delete and load. Each handler creates the object through UdoFactoryClass, fills it
 * from the form with LoadFromForm and then either runs a check or writes values back. A failed
 * check or an exception shows a status-bar message keyed per operation and clears the bubble flag
 * so the operation does not go on. Update is split across two events that share the tempForm and
 * tempUdo fields, so the Before handler must run before the After handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Wordbook;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    internal partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        public WordbookDataEventHandler()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // The form stays frozen while values are read and written. The finally block
                // unfreezes it even when loading or validation throws.
                form.Freeze(true);

                var udo = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.WordBook) as IWordbook);

                (udo as API.Core.UIUDOBean).LoadFromForm(form);

                // When LoadToFormBeforeAdd returns false, udo.ErrorDescription fills the
                // DORBEFEN_Wordbook_AddError message and the add is stopped.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", new object[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // Exceptions get the same message key, with the exception text as the argument.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", new object[] { e.Message });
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
            // Unlike add, delete and load, update does not freeze the form.
            try
            {
                // The form and the object are kept in fields because OnFormDataUpdateAfter writes
                // tempUdo back into tempForm once the update has run.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.WordBook) as IWordbook);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                // A false result from LoadToFormBeforeUpdate reports udo.ErrorDescription under
                // DORBEFEN_Wordbook_UpdateError and cancels the update.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", new object[] { e.Message });
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This uses the object built in OnFormDataUpdateBefore. Errors here only show a
            // message, because the update has already happened and there is no bubble flag to
            // clear.
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", new object[] { e.Message });
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                var udo = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.WordBook) as IWordbook);

                (udo as API.Core.UIUDOBean).LoadFromForm(form);

                // CanDelete alone decides whether deletion may proceed. A false result shows
                // ErrorDescription and cancels it.
                if (!udo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", new object[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", new object[] { e.Message });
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

                var udo = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.WordBook) as IWordbook);

                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                (udo as API.Core.UIUDOBean).LoadToForm(form);

                // Writing values back can change the form's mode. Any mode except view mode is
                // reset to OK mode, and a form opened in view mode stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", new object[] { e.Message });
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handlers above receive only DORBEFEN_Wordbook data events.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
