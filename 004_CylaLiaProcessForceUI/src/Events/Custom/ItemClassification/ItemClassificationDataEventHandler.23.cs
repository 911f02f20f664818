/*
 * Handles data events on the item classification form by building an item classification document
 * from the form for each event. Before add, update and delete, it copies the form into a new
 * document, asks that document to validate, and cancels the event with the document's error when
 * the check fails. After load and after update, it writes document data back to the form. Methods
 * that touch the form freeze it while they work and unfreeze it in a finally block. HandleEvent
 * limits all of this to forms whose type is DORBEFEN_ItemClass.
 */
using SAPbouiCOM;

using CylaLia.Core.ComponentModel;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    /// <summary>
    /// Registers this handler for data events of the DORBEFEN_ItemClass object, so it takes part in
    /// add, update, delete and load on that form.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
            : base()
        { }

        /// <summary>
        /// Runs before the add is committed. If LoadToFormBeforeAdd returns false, the document's
        /// ErrorDescription is bubbled with false, which stops the add. Any exception inside the
        /// inner try also cancels the add with its message instead of propagating.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = default(Form);
            IItemClassification doc = default(IItemClassification);

            try
            {
                // The form is taken as the application's active form, not looked up by
                // businessObjectInfo.FormUID as OnFormDataUpdateAfter does.
                frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    // Freezing stops redraws while values are read and written. The finally block
                    // unfreezes the form even when validation throws.
                    frm.Freeze(true);

                    // A new document is created for every event, with an empty key, so no document
                    // state carries over between events.
                    doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itemClassification) as IItemClassification;
                    (doc as UIUDOBean).LoadFromForm(frm);
                    if (!(doc as UIUDOBean).LoadToFormBeforeAdd(frm))
                        SetBubbleEvent(false, doc.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception E)
                {
                    SetBubbleEvent(false, E.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (System.Exception E)
            {
                // The rethrow only sees errors outside the inner try, such as reading the active
                // form or unfreezing in the finally block.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After a successful add, the GroupName user data source is cleared so it does not
                // keep the last value. Any exception from this lookup is rethrown to the caller.
                CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (System.Exception E)
            {
                throw;
            }
        }

        /// <summary>
        /// Same flow as OnFormDataAddBefore, but validation goes through LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = default(Form);
            IItemClassification doc = default(IItemClassification);

            try
            {
                frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    frm.Freeze(true);

                    doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itemClassification) as IItemClassification;
                    (doc as UIUDOBean).LoadFromForm(frm);
                    if (!(doc as UIUDOBean).LoadToFormBeforeUpdate(frm))
                        SetBubbleEvent(false, doc.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception E)
                {
                    SetBubbleEvent(false, E.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (System.Exception E)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = default(Form);

            try
            {
                // Here the form comes from the event's FormUID rather than from the active form.
                frm = ApplicationObject.Forms.Item(businessObjectInfo.FormUID);

                // This inner try has no catch, so failures propagate after the form is unfrozen
                // instead of being turned into a SetBubbleEvent(false).
                try
                {
                    frm.Freeze(true);

                    IItemClassification doc = null;
                    // Unlike OnFormDataLoadAfter, LoadFromForm is not called before LoadToForm, so
                    // the form is filled from a freshly created document.
                    doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itemClassification) as IItemClassification;

                    (doc as UIUDOBean).LoadToForm(frm);

                    try
                    {
                        // Sets the Load user data source to "4". If that throws, the catch adds it
                        // as a short number of size 5 and sets it again, so the value ends up "4"
                        // either way.
                        frm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        frm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        frm.DataSources.UserDataSources.Item("Load").Value = "4";

                    }
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (System.Exception E)
            {
                throw;
            }
        }

        /// <summary>
        /// Before a delete, the form is copied into a document and CanDelete decides. When it
        /// returns false, a status bar message is shown and the delete is cancelled with the
        /// document's error. When it returns true, no bubble value is set here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = default(Form);
            IItemClassification doc = default(IItemClassification);

            try
            {
                frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a factory failure is rethrown
                // rather than cancelling the delete.
                doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itemClassification) as IItemClassification;
                try
                {
                    frm.Freeze(true);

                    (doc as UIUDOBean).LoadFromForm(frm);
                    if (!doc.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        this.SetBubbleEvent(false, doc.ErrorDescription);
                    }
                }
                catch (System.Exception E)
                {
                    SetBubbleEvent(false, E.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (System.Exception E)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the form is read into a document with LoadFromForm and then
        /// written back with LoadToForm, so what LoadToForm writes is based on the loaded record.
        /// Any exception cancels with its message.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = default(Form);

            try
            {
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);

                    IItemClassification doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itemClassification) as IItemClassification;

                    (doc as UIUDOBean).LoadFromForm(form);
                    (doc as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception E)
                {
                    this.SetBubbleEvent(false, E.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception E)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type DORBEFEN_ItemClass are handled; data events from every other
                // form pass this handler by.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
            }
            catch (System.Exception E)
            {
                throw;
            }
        }

    }
}
