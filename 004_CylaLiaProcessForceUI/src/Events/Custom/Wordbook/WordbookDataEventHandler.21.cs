/*
 * Handles SAP Business One data events for forms whose FormTypeEx is "DORBEFEN_Wordbook". It
 * checks add, update and delete requests through a Wordbook document made by UdoFactoryClass, and
 * it refreshes the form after loads and updates. Each handler creates the document and copies the
 * form's data into it with LoadFromForm. It then asks the document to check the data or write
 * values back to the form. When a check fails, the handler shows a status bar message and calls
 * SetBubbleEvent(false) to cancel the action. An update spans two events: the before-handler
 * stores the form and document in tempForm and tempUdo, and the after-handler reuses them, so it
 * relies on the before-handler having run first.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        public WordbookDataEventHandler() : base()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = businessObjectInfo.CurrentForm;
                // Freezing stops the form repainting while the document reads and writes its
                // fields; the finally block unfreezes it even after a failed check or an
                // exception.
                oForm.Freeze(true);

                // If the factory returns something that is not an IWordbook, `as` yields null and
                // the next call throws; the catch then reports it as an add error and cancels the
                // add.
                API.Documents.Wordbook.IWordbook uDO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Wordbook) as API.Documents.Wordbook.IWordbook;
                uDO.LoadFromForm(oForm);

                // A false result rejects the add, and the document's ErrorDescription becomes the
                // message argument.
                if (!uDO.LoadToFormBeforeAdd(oForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", new object[] { uDO.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", new object[] { e.Message });
                SetBubbleEvent(false);
            }
            finally
            {
                // This reads CurrentForm again because oForm is scoped to the try block.
                businessObjectInfo.CurrentForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These fields outlive this call so that OnFormDataUpdateAfter can write to the
                // same form with the same document.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Wordbook) as API.Documents.Wordbook.IWordbook;
                tempUdo.LoadFromForm(tempForm);

                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", new object[] { e.Message });
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The update has already happened by now, so an error is only shown and nothing is
                // cancelled.
                tempUdo.LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", new object[] { e.Message });
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = businessObjectInfo.CurrentForm;
                oForm.Freeze(true);

                API.Documents.Wordbook.IWordbook uDO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Wordbook) as API.Documents.Wordbook.IWordbook;
                uDO.LoadFromForm(oForm);
                
                // CanDelete decides whether the record may be removed; on false, its
                // ErrorDescription explains why.
                if (!uDO.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", new object[] { uDO.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", new object[] { e.Message });
                SetBubbleEvent(false);
            }
            finally
            {
                businessObjectInfo.CurrentForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = businessObjectInfo.CurrentForm;
                oForm.Freeze(true);

                API.Documents.Wordbook.IWordbook uDO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Wordbook) as API.Documents.Wordbook.IWordbook;
                uDO.LoadFromForm(oForm);
                // This round trip reads the loaded record into the document, then lets the
                // document write its values back onto the form.
                uDO.LoadToForm(oForm);

                // The form is set to OK mode unless it is in view mode, which is left unchanged.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", new object[] { e.Message });
            }
            finally
            {
                businessObjectInfo.CurrentForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the Wordbook form type is passed to this handler; all other forms are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
        }

    }
}
