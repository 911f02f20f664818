/*
 * Handles SAP Business One form data events for the item text user-defined object, checking adds,
 * updates and deletes before they go ahead and refreshing the form afterwards. Each handler
 * creates a new item text document through UdoFactoryClass, fills it from the form with
 * LoadFromForm and then either asks it to validate or writes its state back with LoadToForm.
 * Validation results go to SetBubbleEvent, with false carrying the document's ErrorDescription or
 * an exception message. The form is frozen during this work and unfrozen in a finally block.
 * HandleEvent decides which forms are routed here.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    using System;

    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ItemText;

    using SAPbouiCOM;

    using PostSharp.Patterns.Diagnostics;
    using PostSharp.Patterns.Diagnostics.Custom;
    using PostSharp.Extensibility;

    /// <summary>
    /// The attribute names the same form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    internal class ItemTextDataEventHandler : ApplicationDataEvent
    {
        public ItemTextDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before a new record is saved: LoadToFormBeforeAdd judges the values read from the
        /// active form, and its result is passed to SetBubbleEvent, with the document's
        /// ErrorDescription attached when it is false.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (itemText as UIUDOBean).LoadFromForm(form);
                    if (!(itemText as UIUDOBean).LoadToFormBeforeAdd(form))
                    { base.SetBubbleEvent(false, itemText.ErrorDescription); }
                    else
                    { base.SetBubbleEvent(true); }
                }
                catch (Exception ex)
                {
                    // Exceptions raised while the form is frozen become a false bubble carrying
                    // the exception message instead of propagating, and the finally block still
                    // unfreezes the form.
                    base.SetBubbleEvent(false, ex.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After an add, the "GroupName" user data source is emptied; if the active form
                // has no such source, Item throws and the outer catch rethrows the exception.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Mirrors the add check, except that LoadToFormBeforeUpdate decides whether the update may
        /// proceed.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);
                    var itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (itemText as UIUDOBean).LoadFromForm(form);
                    if (!(itemText as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        base.SetBubbleEvent(false, itemText.ErrorDescription);
                    }
                    else
                    { base.SetBubbleEvent(true); }
                }
                catch (Exception ex)
                {
                    base.SetBubbleEvent(false, ex.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one finds the form by the event's FormUID rather
                // than taking the active form.
                Form form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    var itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (itemText as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Sets "Load" to "4"; when the data source does not exist yet, Item
                        // throws, so the catch creates it as a short number of size 5 and then
                        // assigns the value, and later updates reuse it.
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
                    // This handler has no inner catch, so a failure is rethrown after the form is
                    // unfrozen and is not turned into a bubble flag.
                    form.Freeze(false);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;

            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;

                // Because the document is created outside the inner try, a factory failure skips
                // the inner catch and its SetBubbleEvent call and is rethrown by the outer catch.
                var itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                try
                {
                    form.Freeze(true);
                    (itemText as UIUDOBean).LoadFromForm(form);
                    // On a refusal, a status bar message is shown by key and false is bubbled;
                    // when deletion is allowed, nothing is passed to SetBubbleEvent, whereas the
                    // add and update handlers pass true explicitly.
                    if (!itemText.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        base.SetBubbleEvent(false, itemText.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    base.SetBubbleEvent(false, ex.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// After a record loads, the form is read into a new document and then written back from it
        /// with LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    var itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (itemText as UIUDOBean).LoadFromForm(form);
                    (itemText as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    base.SetBubbleEvent(false, ex.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception) { throw; }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events raised by forms whose FormTypeEx is exactly "DORBEFEN_IText" reach the
            // overrides in this class; the comparison is case-sensitive.
            var result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
            return result;
        }

    }
}
