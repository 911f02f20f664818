/*
 * Handles data events for the "DORBEFEN_ItemClasGrp" form: it checks adds, updates and deletes
 * before they happen and rewrites the form after a record loads. Each handler takes the
 * application's active form and creates an item classification group document through the UDO
 * factory. It fills that document from the form with LoadFromForm, then either runs a check or
 * writes values back with LoadToForm. SetBubbleEvent reports the result, and false with a message
 * cancels the pending operation. Freeze(true) is set inside each inner try and released in its
 * finally block.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    /// <summary>
    /// Binds this handler to form type "DORBEFEN_ItemClasGrp"; HandleEvent checks the same string, so
    /// both must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Excluded from the PostSharp logging aspect that the other members opt into; no setup is
        /// done here.
        /// </summary>
        [Log(AttributeExclude = true)]
        public ItemClassificationGroupDataEventHandler()
        {

        }
        /// <summary>
        /// Runs before an update is saved. The update is cancelled with the document's error text
        /// when LoadToFormBeforeUpdate returns false, or with the exception message when any step
        /// throws.
        /// </summary>
        [Log(AttributeExclude = false)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            API.Documents.ItemClassificationGroup.IItemClassificationGroup itemClassificationGroup;

            try
            {
                // The form comes from the application's active form, not from businessObjectInfo.
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    //Freeze prevents user interaction with the form
                    form.Freeze(true);
                    // The "as" cast gives null if the factory returns another type; the call on
                    // the next statement then throws, and the catch below turns that into a
                    // cancelled update.
                    itemClassificationGroup = API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as API.Documents.ItemClassificationGroup.IItemClassificationGroup;

                    //Loads form attributes to a object
                    itemClassificationGroup.LoadFromForm(form);

                    //If validation returns false, event is braked
                    if (!itemClassificationGroup.LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, itemClassificationGroup.ErrorDescription);
                        return;
                    }

                    // Set explicitly to true so the update goes ahead once the check passes.
                    SetBubbleEvent(true);
                }
                catch (System.Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
                    return;
                }
                finally
                {
                    // Unfreezing in finally keeps the form usable after the early returns and
                    // after caught exceptions.
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                // Only failures outside the inner try, such as reading ActiveForm, reach here;
                // they are rethrown unchanged instead of cancelling the event.
                throw;
            }

        }

        /// <summary>
        /// No work is needed once an update has been saved.
        /// </summary>
        [Log(AttributeExclude = false)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        
        /// <summary>
        /// After a record loads, the form is read into the document and written straight back with
        /// LoadToForm, so the document decides what is shown. SetBubbleEvent is only called on
        /// failure.
        /// </summary>
        [Log(AttributeExclude = false)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;

            try
            {
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    //Freeze prevents user interaction with the form
                    form.Freeze(true);
                    API.Documents.ItemClassificationGroup.IItemClassificationGroup itemClassificationGroup = API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as API.Documents.ItemClassificationGroup.IItemClassificationGroup;

                    //Loads form attributes to a object
                    itemClassificationGroup.LoadFromForm(form);
                    itemClassificationGroup.LoadToForm(form);
                }
                catch (System.Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// No work is needed once an add has been saved.
        /// </summary>
        [Log(AttributeExclude = false)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Same flow as the update check, but it uses LoadToFormBeforeAdd to decide whether the new
        /// record may be added.
        /// </summary>
        [Log(AttributeExclude = false)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            API.Documents.ItemClassificationGroup.IItemClassificationGroup itemClassificationGroup;

            try
            {
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    //Freeze prevents user interaction with the form
                    form.Freeze(true);
                    itemClassificationGroup = API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as API.Documents.ItemClassificationGroup.IItemClassificationGroup;

                    //Loads form attributes to a object
                    itemClassificationGroup.LoadFromForm(form);

                    //If validation returns false, event is braked
                    if (!itemClassificationGroup.LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, itemClassificationGroup.ErrorDescription);
                        return;
                    }

                    SetBubbleEvent(true);
                }
                catch (System.Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        [Log(AttributeExclude = false)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {     
            // Ordinal, case-sensitive match that must equal the string in the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }

        /// <summary>
        /// Runs before a delete and cancels it when CanDelete returns false or loading the form
        /// throws.
        /// </summary>
        [Log(AttributeExclude = false)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            API.Documents.ItemClassificationGroup.IItemClassificationGroup itemClassificationGroup;

            try
            {
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // Unlike the other handlers, the document is created outside the inner try, so a
                // factory failure goes to the outer rethrow instead of cancelling the delete.
                itemClassificationGroup = API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as API.Documents.ItemClassificationGroup.IItemClassificationGroup;

                try
                {
                    //Freeze prevents user interaction with the form
                    form.Freeze(true);

                    //Loads form attributes to a object
                    itemClassificationGroup.LoadFromForm(form);

                    // There is no SetBubbleEvent(true) here: when CanDelete passes, the bubble
                    // setting is left untouched.
                    if (!itemClassificationGroup.CanDelete())
                        SetBubbleEvent(false, itemClassificationGroup.ErrorDescription);

                    // The finally block still runs after this return and unfreezes the form.
                    return;
                }
                catch (System.Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
