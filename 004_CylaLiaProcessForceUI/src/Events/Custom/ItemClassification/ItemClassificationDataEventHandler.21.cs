/*
 * Handles data events for forms of type DORBEFEN_ItemClass. Before an add, update or delete, it
 * reads the form into a fresh item classification document and lets that document allow or cancel
 * the action through SetBubbleEvent. After an update or load, it writes a document back to the
 * form. Each handler creates its own document through the factory, so nothing is kept between
 * events and the form holds all shared state. Most handlers freeze the form and unfreeze it in a
 * finally block, so redrawing resumes even after an early return or an exception.
 */
using CylaLia.Core.UI.Attributes;
using NLog;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    /// <summary>
    /// The form type given here is the same string that HandleEvent compares FormTypeEx against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        //DORBEFEN_ItemClass
        public ItemClassificationDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(
            ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Takes whichever form is active, not the form named by businessObjectInfo.FormUID.
            SAPbouiCOM.Form Form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                Form.Freeze(true);
                // The document starts empty; LoadFromForm then fills it from the form's current
                // fields before it is checked.
                CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification ItemClass = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Item_Classification_DORBEFEN_TITCO) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification;
                (ItemClass as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(Form);

                // A false result cancels the add and passes the document's ErrorDescription as the
                // message, while true lets the add proceed. The return still runs the finally
                // block, so the form is unfrozen.
                if (!(ItemClass as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(Form))
                {
                    this.SetBubbleEvent(false, ItemClass.ErrorDescription);
                    return;
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // An exception while creating, loading or checking the document also cancels the
                // add, with the exception text as the message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Resets the GroupName user data source on the active form to an empty string after
            // the add.
            CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(
            ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                Form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification ItemClass = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Item_Classification_DORBEFEN_TITCO) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification;
                (ItemClass as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(Form);
                // Same check as the add path, but through LoadToFormBeforeUpdate; a false result
                // cancels the update with ErrorDescription.
                if (!(ItemClass as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(Form))
                {
                    this.SetBubbleEvent(false, ItemClass.ErrorDescription);
                    return;
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this looks the form up by businessObjectInfo.FormUID
            // instead of taking the active form.
            SAPbouiCOM.Form Form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                Form.Freeze(true);
                (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Item_Classification_DORBEFEN_TITCO) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(Form);
                try
                {
                    // Sets Load to "4". If this throws, the catch adds Load as a short-number data
                    // source of length 5 and sets it again. There is no outer catch, so an
                    // exception from the catch block or from LoadToForm leaves the method after
                    // the form is unfrozen.
                    Form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    Form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    Form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(
            ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so a failure in the factory propagates
            // instead of cancelling the delete.
            CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification ItemClass = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Item_Classification_DORBEFEN_TITCO) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification;
            try
            {
                Form.Freeze(true);
                (ItemClass as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(Form);
                // When CanDelete is false, the given string is shown through the status bar and
                // the delete is cancelled with ErrorDescription. When it is true, no
                // SetBubbleEvent call is made here.
                if (!ItemClass.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    this.SetBubbleEvent(false, ItemClass.ErrorDescription);
                    return;
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                Form.Freeze(true);
                // Reads the freshly loaded record from the form into the document first, then
                // writes the document back with LoadToForm; the order matters because the document
                // starts empty.
                CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification ItemClass = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Item_Classification_DORBEFEN_TITCO) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification;
                (ItemClass as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(Form);
                (ItemClass as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(Form);
            }
            catch (Exception ex)
            {
                // An exception here calls SetBubbleEvent(false) even though the load has already
                // taken place.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_ItemClass" are handled; all others are
            // ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
        }
    }
}
