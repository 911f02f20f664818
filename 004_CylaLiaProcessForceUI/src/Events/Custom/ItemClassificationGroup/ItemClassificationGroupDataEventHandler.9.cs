/*
 * Validates and refreshes item classification group data on forms whose FormTypeEx is
 * "DORBEFEN_ItemClasGrp". Before add, update and delete, a handler builds a fresh item
 * classification group document from the factory, fills it from the active form, and lets it
 * approve or veto the operation through SetBubbleEvent with its error description. After a load,
 * the document is filled from the form and written back to it. Every handler with a body freezes
 * the active form while it works and unfreezes it in finally.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        #region Constructor
        public ItemClassificationGroupDataEventHandler()
        {
        }
        #endregion

        #region FormDataEvents
        /// <summary>
        /// Reads the form into a new document, then LoadToFormBeforeAdd decides whether the add may
        /// go on; false vetoes the add with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form, not from businessObjectInfo.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // If the factory result is not an IItemClassificationGroup or UIUDOBean, the "as"
                // casts give null and the next call throws; the catch turns that into a veto
                // carrying the exception message.
                IItemClassificationGroup ItemClassificationGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItmClassification) as IItemClassificationGroup;

                (ItemClassificationGroup as UIUDOBean).LoadFromForm(form);

                if (!(ItemClassificationGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, ItemClassificationGroup.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when validation throws.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Same flow as the add check, but LoadToFormBeforeUpdate decides whether the update may go
        /// on.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                IItemClassificationGroup ItemClassificationGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItmClassification) as IItemClassificationGroup;

                (ItemClassificationGroup as UIUDOBean).LoadFromForm(form);

                if (!(ItemClassificationGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, ItemClassificationGroup.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try, so an exception from the factory is not
            // caught here and the form has not yet been frozen.
            IItemClassificationGroup ItemClassificationGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItmClassification) as IItemClassificationGroup;

            try
            {
                form.Freeze(true);
                (ItemClassificationGroup as UIUDOBean).LoadFromForm(form);
                // Only a failed CanDelete or an exception sets the bubble flag here; a successful
                // check makes no SetBubbleEvent call.
                if (!ItemClassificationGroup.CanDelete())
                {
                    SetBubbleEvent(false, ItemClassificationGroup.ErrorDescription);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // Filling the document from the form and then writing it back lets the document
                // set form values after a record loads.
                IItemClassificationGroup ItemClassificationGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItmClassification) as IItemClassificationGroup;
                (ItemClassificationGroup as UIUDOBean).LoadFromForm(form);
                (ItemClassificationGroup as UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion

        /// <summary>
        /// Limits this handler to one form type; the string matches the EnableEvent attribute on
        /// the class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
