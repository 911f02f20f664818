/*
 * Handles data events for the item classification form by running the form's values through an
 * item classification UDO document. Each handler creates a fresh document from the factory and
 * copies the form into it with LoadFromForm. The before-add, before-update and before-delete
 * handlers then validate it and pass the verdict and any error text to SetBubbleEvent. The load
 * and after-update handlers write a document back to the form with LoadToForm. The form stays
 * frozen while a handler works, and HandleEvent limits all of this to one form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.ItemClassification;
    using SAPbouiCOM;
    using System;
    /// <summary>
    /// HandleEvent compares against this same form type string, so the two must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IItemClassification oDocument;

            try
            {
                // The form comes from the active form rather than from businessObjectInfo.
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing suppresses redraws while the document reads and writes the form.
                    // The finally block unfreezes it even when validation throws.
                    form.Freeze(true);
                    oDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                    (oDocument as UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeAdd returns false when validation fails. The document's
                    // ErrorDescription then becomes the message for the refused event.
                    if (!(oDocument as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, oDocument.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception raised while validating refuses the add with the exception's
                    // message instead of propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the inner try reach this point, such as reading the active
                // form or unfreezing it. They are rethrown unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Runs after a successful add and clears the GroupName user data source on the
                // active form.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IItemClassification oDocument;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    oDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                    (oDocument as UIUDOBean).LoadFromForm(form);
                    // Follows the same path as the add handler, but validates with
                    // LoadToFormBeforeUpdate.
                    if (!(oDocument as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, oDocument.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;
            try
            {
                // Unlike the other handlers, this one looks up the form by the event's FormUID.
                oForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // The new document is written to the form with LoadToForm without first
                    // reading the form into it.
                    oForm.Freeze(true);

                    (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification as UIUDOBean).LoadToForm(oForm);

                    try
                    {
                        // Sets the "Load" user data source to "4". If that source does not exist
                        // yet, Item throws, and the catch adds it as a short number of size 5
                        // before setting the value.
                        oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    oForm.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }


        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IItemClassification oDocument;

            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try here. A factory failure therefore
                // escapes to the outer catch and is rethrown instead of refusing the delete.
                oDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                try
                {
                    form.Freeze(true);
                    (oDocument as UIUDOBean).LoadFromForm(form);
                    // When CanDelete is false, a status bar message is shown by its key and the
                    // delete is refused. When it is true, SetBubbleEvent is not called at all.
                    if (!oDocument.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, oDocument.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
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
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;

            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // The freshly loaded values are read into the document and then written
                    // straight back, so LoadToForm refreshes the form from them.
                    var oItemClassification = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                    (oItemClassification as UIUDOBean).LoadFromForm(form);
                    (oItemClassification as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Failures here are reported through SetBubbleEvent, as in the before
                    // handlers, even though this is an after-load event.
                    SetBubbleEvent(false, ex.Message);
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
        /// Restricts this handler to forms whose FormTypeEx is exactly "DORBEFEN_ItemClass", the same
        /// type named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bool result = false;

                // Equals is an exact, case-sensitive comparison. If FormTypeEx is null, the call
                // throws and the catch rethrows it.
                result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");

                return result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
