/*
 * Validates and refreshes the item classification group form around add, update, delete and load.
 * Each handler takes the active form, freezes it, gets a new item classification group document
 * from UdoFactoryClass, fills it with LoadFromForm, and then runs a check or load step on it. A
 * failed check or a caught exception goes to SetBubbleEvent(false, message). The form is unfrozen
 * in finally. HandleEvent limits handling to one form type, and the add-after and update-after
 * handlers do nothing.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// The same form type string is compared in HandleEvent below, and the two are kept identical.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form sboForm = null;
            IItemClassificationGroup bean = null;
            // The form comes from ActiveForm, not from businessObjectInfo, so the handler works on
            // whichever form is active when the event is raised.
            sboForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing holds redraws while the bean reads and writes form fields. The finally
                // block unfreezes the form even when the check throws.
                sboForm.Freeze(true);

                bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IItemClassificationGroup) as IItemClassificationGroup;

                ((bean as UIUDOBean)).LoadFromForm(sboForm);

                // LoadToFormBeforeAdd returns false when the data fails its check. Bubbling is
                // then stopped with the bean's ErrorDescription, which cancels the add.
                if (!((bean as UIUDOBean)).LoadToFormBeforeAdd(sboForm))
                {
                    this.SetBubbleEvent(false, bean.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, with the exception text as the message.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                sboForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) { }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form sboForm = null;
            IItemClassificationGroup bean = null;
            sboForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                sboForm.Freeze(true);

                bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IItemClassificationGroup) as IItemClassificationGroup;

                ((bean as UIUDOBean)).LoadFromForm(sboForm);

                // Same pattern as the add check, using LoadToFormBeforeUpdate. A false result
                // cancels the update with the bean's ErrorDescription.
                if (!((bean as UIUDOBean)).LoadToFormBeforeUpdate(sboForm))
                {
                    this.SetBubbleEvent(false, bean.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                sboForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) { }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form sboForm = null;
            sboForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // Unlike the other handlers, the bean is created before try, so an exception from the
            // factory is not caught here and the form has not been frozen yet.
            IItemClassificationGroup bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IItemClassificationGroup) as IItemClassificationGroup;

            try
            {
                sboForm.Freeze(true);

                ((bean as UIUDOBean)).LoadFromForm(sboForm);

                // Only a failed CanDelete calls SetBubbleEvent. When deletion is allowed,
                // SetBubbleEvent is never called, unlike add and update, which set true
                // explicitly.
                if (!bean.CanDelete())
                {
                    this.SetBubbleEvent(false, bean.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                sboForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form sboForm = null;
            sboForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                sboForm.Freeze(true);

                // After a load, the bean is filled from the form and then written back with
                // LoadToForm. Whatever LoadToForm sets is applied on top of the freshly loaded
                // data.
                IItemClassificationGroup bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IItemClassificationGroup) as IItemClassificationGroup;

                ((bean as UIUDOBean)).LoadFromForm(sboForm);
                ((bean as UIUDOBean)).LoadToForm(sboForm);
            }
            catch (System.Exception ex)
            {
                // The data has already loaded at this point, so the exception message is reported
                // through SetBubbleEvent(false, ...) after the fact.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                sboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from forms whose FormTypeEx is exactly "DORBEFEN_ItemClasGrp" are handled. The
        /// comparison is case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            bool result;

            result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");

            return result;
        }
    }
}
