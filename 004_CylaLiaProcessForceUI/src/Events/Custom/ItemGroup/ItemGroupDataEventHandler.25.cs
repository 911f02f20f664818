/*
 * Checks and updates the item group form in SAP Business One when its data is added, updated,
 * deleted or loaded. Before add and update, each handler builds a new item group document from the
 * active form and lets it validate and write back to the form. If that fails, the event is
 * cancelled with the document's error text. Before delete, removal is blocked when the document
 * reports it cannot be deleted. After load, the document refreshes the form, and after add a user
 * data source is cleared. Each handler that touches the document freezes the form and unfreezes it
 * in finally.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is taken from the active form, not from businessObjectInfo, so these
                // handlers assume the item group form is the one in front.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraws while the document writes values. The finally block
                    // unfreezes the form even when validation throws.
                    form.Freeze(true);

                    // A fresh document with an empty key is created on every event, so its state
                    // comes only from LoadFromForm. If the casts yield null, the next call throws
                    // and the catch below cancels the add.
                    var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                    (bean as UIUDOBean).LoadFromForm(form, true);

                    // A false result vetoes the add, and the document's ErrorDescription becomes
                    // the message.
                    if (!(bean as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, bean.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception cancels the add instead of letting it proceed with unchecked
                    // data.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Only failures outside the inner handler get here, such as reading ActiveForm or
                // unfreezing the form. They are rethrown unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears GroupName after a successful add. Item throws if that data source does
                // not exist, and the exception is rethrown.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                    (bean as UIUDOBean).LoadFromForm(form, true);
                    
                    // Same flow as the add handler, but this call vetoes the update.
                    if (!(bean as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, bean.ErrorDescription);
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// No work is done after an update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;

                // The document is created outside the inner try, so a factory failure is rethrown
                // rather than turned into a cancelled delete.
                var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;

                try
                {
                    form.Freeze(true);

                    (bean as UIUDOBean).LoadFromForm(form);
                    // When CanDelete returns true, no bubble value is set here.
                    if (!bean.CanDelete())
                    {
                        // The status bar message is shown in addition to the error passed to
                        // SetBubbleEvent.
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, bean.ErrorDescription);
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);

                    // The form's loaded values are read into a new document, which then writes
                    // back to the same form through LoadToFormAfterLoad.
                    var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                    (bean as UIUDOBean).LoadFromForm(form);
                    (bean as UIUDOBean).LoadToFormAfterLoad(form);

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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The comparison is case-sensitive, and a null FormTypeEx would throw and be rethrown.
        /// </summary>
        public override Boolean HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_OIGroup are handled; all other forms are
                // ignored.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
