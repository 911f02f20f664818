/*
 * Checks the item classification group form against a new business object during SAP Business One
 * form data events, and refreshes the form after a record loads. Each handler takes the active
 * form and creates a new document from UdoFactoryClass. It fills that document from the form, then
 * asks it to check or rewrite the form. A failure is reported through SetBubbleEvent(false,
 * message) so the add, update or delete does not go ahead. The form is frozen while this runs and
 * unfrozen in a finally block, and HandleEvent limits the handler to one form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// The same form type string is compared in HandleEvent, so the two must be changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the active form, not from businessObjectInfo, so this relies on
            // the form raising the event being the active one.
            Form formItemClassificationGroup = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                formItemClassificationGroup.Freeze(true);
                // A new document is created on every event with an empty key, so no state carries
                // over between events.
                var itemClassificationGroup = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;

                (itemClassificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(formItemClassificationGroup);
                // A false result means the document rejected the form data, and its
                // ErrorDescription becomes the message shown to the user.
                if (!(itemClassificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(formItemClassificationGroup))
                {
                    SetBubbleEvent(false, itemClassificationGroup.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception e)
            {
                // Any exception, including one from the factory or from the cast results, also
                // stops the add and surfaces the exception message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen after a failed check.
                formItemClassificationGroup.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form formItemClassificationGroup = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                formItemClassificationGroup.Freeze(true);
                var itemClassificationGroup = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (itemClassificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(formItemClassificationGroup);
                // This follows the add path, but the document runs its update-specific check
                // instead.
                if (!(itemClassificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(formItemClassificationGroup))
                {
                    SetBubbleEvent(false, itemClassificationGroup.ErrorDescription);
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
                formItemClassificationGroup.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form formItemClassificationGroup = ConnectionHolder.Application.Forms.ActiveForm;
            var itemClassificationGroup = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
            try
            {
                formItemClassificationGroup.Freeze(true);
                (itemClassificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(formItemClassificationGroup);
                // Only a refusal sets the bubble flag; on success the flag is left as it was and
                // the delete goes on.
                if (!itemClassificationGroup.CanDelete())
                {
                    SetBubbleEvent(false, itemClassificationGroup.ErrorDescription);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                formItemClassificationGroup.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, the form values are read into the document and written back
        /// through LoadToForm, letting the document fill or adjust the displayed fields.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form formItemClassificationGroup = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                formItemClassificationGroup.Freeze(true);                
                var itemClassificationGroup = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;

                (itemClassificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(formItemClassificationGroup);
                (itemClassificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(formItemClassificationGroup);                
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                formItemClassificationGroup.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals does an exact, case-sensitive match on FormTypeEx, so only forms of this type
            // reach the handlers above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
