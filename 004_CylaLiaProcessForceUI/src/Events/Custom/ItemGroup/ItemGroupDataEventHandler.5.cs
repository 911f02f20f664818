/*
 * Runs item-group checks on SAP Business One form data events for forms whose FormTypeEx is
 * exactly "DORBEFEN_OIGroup", which is the test HandleEvent applies. Every handler works on the
 * application's active form, not on the passed businessObjectInfo. Before add and before update, a
 * new item group object is created from the factory and filled from the form, and then a second
 * call on it is made. A false result reports the object's ErrorDescription through SetBubbleEvent,
 * and an exception reports its message the same way. Before delete, CanDelete decides whether to
 * report an error. Each before or load handler freezes the form while it works and unfreezes it in
 * a finally block.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// The string in this attribute is the same one HandleEvent compares against, so the two must
    /// be kept equal.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]

    class ItemGroupDataEventHandler: ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
        {
        }


        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is fetched outside the try so the finally block can unfreeze it. If this
            // lookup throws, the exception leaves the method instead of being reported through
            // SetBubbleEvent.
            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                oForm.Freeze(true);
                IItemGroup oItemGroup = (IItemGroup)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttItemGroup);
                ((UIUDOBean)oItemGroup).LoadFromForm(oForm, true);
                // The object is filled from the form first, because this call runs on that loaded
                // state. A false return stops the method with the object's own ErrorDescription as
                // the message.
                if (!((UIUDOBean)oItemGroup).LoadToFormBeforeAdd(oForm))
                {
                    SetBubbleEvent(false, oItemGroup.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true);
                return;
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                // Because this is a finally block, it also runs after each early return and after
                // the catch, so the form is unfrozen on every path that reached the try.
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
                // After an add, the GroupName user data source is set to an empty string. This is
                // the only thing the after-add handler does.
                oForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                oForm.Freeze(true);
                IItemGroup oItemGroup = (IItemGroup)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttItemGroup);
                ((UIUDOBean)oItemGroup).LoadFromForm(oForm, true);

                // This is the same sequence as before add, but it uses the update variant of the
                // check.
                if (!((UIUDOBean)oItemGroup).LoadToFormBeforeUpdate(oForm))
                {
                    SetBubbleEvent(false, oItemGroup.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true);
                return;
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            // The object is created before the try and before the form is frozen. If the factory
            // throws, the exception leaves the method and is not reported, and there is no freeze
            // to undo.
            IItemGroup oItemGroup = (IItemGroup)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttItemGroup);
            try
            {
                oForm.Freeze(true);
                ((UIUDOBean)oItemGroup).LoadFromForm(oForm);
                // SetBubbleEvent is called only when CanDelete returns false. When deletion is
                // allowed, the method returns without calling it at all.
                if (!oItemGroup.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, oItemGroup.ErrorDescription);
                }
                return;
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    // After a load, a new object reads the form and then calls
                    // LoadToFormAfterLoad. No result is checked, so only an exception passes false
                    // to SetBubbleEvent.
                    IItemGroup oItemGroup = (IItemGroup)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttItemGroup);
                    ((UIUDOBean)oItemGroup).LoadFromForm(oForm);
                    ((UIUDOBean)oItemGroup).LoadToFormAfterLoad(oForm);
                    return;
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    return;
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool output;
            try
            {
                // String.Equals here is an ordinal, case-sensitive comparison. A FormTypeEx that
                // differs only in letter case returns false.
                output = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");                
                return output;
            }
            catch (Exception ex)
            {
                throw;
            }
            
        }
    }
}
