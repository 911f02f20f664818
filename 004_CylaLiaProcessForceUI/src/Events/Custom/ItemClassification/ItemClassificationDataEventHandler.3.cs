/*
 * Handles SAP Business One form data events (add, update, delete, load) for the DORBEFEN_ItemClass
 * form. Each handler gets the form, freezes it, and creates a new item classification document
 * from UdoFactoryClass. The handler then passes data between the document and the form. The Before
 * handlers can veto the operation through SetBubbleEvent, giving the document's ErrorDescription
 * or the exception message as the reason. HandleEvent restricts all of this to the one form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    using System;

    using CylaLia.ProcessForce.API.Core;

    using global::CylaLia.Core.Connection;
    using global::CylaLia.Core.UI.Attributes;
    using global::CylaLia.Core.UI.Events;
    using global::CylaLia.Core.UI.Tools;
    using global::CylaLia.ProcessForce.API.Core.Factory;
    using global::CylaLia.ProcessForce.API.Documents.ItemClassification;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
        {
        }

        /// <summary>
        /// Copies the form into a fresh document, then calls LoadToFormBeforeAdd. A false result or
        /// any exception blocks the add; only a true result lets it continue.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // Freezing stops the form from redrawing during the round trip. The finally block
                // unfreezes it even when an exception is caught, so the form is never left frozen.
                form.Freeze(true);

                IItemClassification doc =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OITC) as IItemClassification;

                (doc as UIUDOBean).LoadFromForm(form);

                if (!(doc as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, doc.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (Exception exception)
            {
                this.SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After a successful add, this clears the GroupName user data source on the active
            // form.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = string.Empty;
        }

        /// <summary>
        /// Follows the same steps as the add handler, but validates with LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);

                IItemClassification doc =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OITC) as IItemClassification;

                (doc as UIUDOBean).LoadFromForm(form);

                if (!(doc as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    this.SetBubbleEvent(false, doc.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (Exception exception)
            {
                this.SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            // Unlike the other handlers, this one looks up the form by the event's FormUID rather
            // than taking the active form.
            form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);

            // There is no catch block here, so an exception propagates after the finally block
            // unfreezes the form.
            try
            {
                form.Freeze(true);

                // The document is not filled from the form first; LoadToForm is called directly on
                // the newly created document.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OITC) as IItemClassification;

                (doc as UIUDOBean).LoadToForm(form);

                try
                {
                    // Item throws when "Load" does not exist yet. The catch then creates it as a
                    // short number of length 5 and sets the same value. The first update on a form
                    // therefore adds the source, and later updates only set it.
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            form = ConnectionHolder.Application.Forms.ActiveForm;
            IItemClassification doc =
                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OITC) as IItemClassification;
            try
            {
                form.Freeze(true);

                (doc as UIUDOBean).LoadFromForm(form);

                // When CanDelete fails, a status bar message is shown and the delete is blocked.
                // When it succeeds, no bubble value is set here.
                if (!doc.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    this.SetBubbleEvent(false, doc.ErrorDescription);
                }
            }
            catch (Exception exception)
            {
                this.SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // Reads the loaded record from the form into a document and writes it straight
                // back with LoadToForm.
                form.Freeze(true);

                IItemClassification doc =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OITC) as IItemClassification;

                (doc as UIUDOBean).LoadFromForm(form);
                (doc as UIUDOBean).LoadToForm(form);
            }
            catch (Exception exception)
            {
                // Any failure during the round trip is reported through SetBubbleEvent with the
                // exception message.
                this.SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from DORBEFEN_ItemClass forms are handled; every other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formType = businessObjectInfo.FormTypeEx;

            return formType.Equals("DORBEFEN_ItemClass");
        }
    }
}
