/*
 * Validates item classification group forms around add, update, delete and load data events. Each
 * handler takes the active form, freezes it, creates an item classification group document from
 * the factory and reads the form's values into it. It then either asks the document to check and
 * write back values or to confirm deletion. In the before-events, a false result or a thrown
 * exception cancels the action through SetBubbleEvent, carrying the document's error text or the
 * exception message. The form is unfrozen on every exit path, and HandleEvent restricts all of
 * this to one form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// LoadToFormBeforeAdd runs after LoadFromForm, so it works on the values just read;
        /// returning false cancels the add and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // If the factory returns an object that is not IItemClassificationGroup, the cast
                // yields null and the next call throws, which the catch below turns into a
                // cancelled add.
                var document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                document.LoadFromForm(form);

                if (!document.LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, document.ErrorDescription);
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
                // Unfreezing in finally keeps the form repainting even when loading or validation
                // throws.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Same sequence as the add handler, with LoadToFormBeforeUpdate as the check that decides
        /// whether the update proceeds.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                document.LoadFromForm(form);

                if (!document.LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, document.ErrorDescription);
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
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // Created before the try, so an exception from the factory is not caught here and this
            // handler sets no cancel message for it.
            var document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
            try
            {
                form.Freeze(true);
                document.LoadFromForm(form);

                // Only a failed CanDelete sets the bubble flag; a passing check leaves it
                // untouched.
                if (!document.CanDelete())
                {
                    SetBubbleEvent(false, document.ErrorDescription);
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

        /// <summary>
        /// Reads the freshly loaded record from the form into the document, then writes the
        /// document back to the same form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                document.LoadFromForm(form);
                document.LoadToForm(form);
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

        /// <summary>
        /// Returns true only for an exact, case-sensitive match of FormTypeEx with the same string
        /// given to EnableEvent; a null FormTypeEx would throw here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
