/*
 * Validates pf_ItemGroup business objects against the active SAP Business One form when its data
 * events fire. Before an add or update, a fresh object is filled from the form and validated, and
 * it may write values back to the form. If it rejects the data, the event is cancelled with the
 * object's error text. Before a delete the object decides whether removal is allowed, and after a
 * load it refreshes the form. The form stays frozen while this work runs, and any caught exception
 * cancels the event with its message.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.ProcessForce.API.Exceptions;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is fetched before the try so the finally block can unfreeze it; if this
            // lookup itself throws, the exception is not caught here.
            Form SBOForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing suppresses redrawing while the bean reads and writes form values, and
                // the finally block releases it on every path, including early returns.
                SBOForm.Freeze(true);
                IItemGroup businessObject =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.pf_ItemGroup) as
                        IItemGroup;
                (businessObject as UIUDOBean).LoadFromForm(SBOForm, true);

                // A false result means the bean rejected the form data, so its ErrorDescription
                // becomes the cancel message and the add does not go through.
                if (!(businessObject as UIUDOBean).LoadToFormBeforeAdd(SBOForm))
                {
                    SetBubbleEvent(false, businessObject.ErrorDescription);
                    return;
                }
                // The add is explicitly allowed only after validation succeeds.
                SetBubbleEvent(true);
                return;
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                SBOForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After an add, the "GroupName" user data source of the active form is reset to an
            // empty string without freezing the form.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form SBOForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                SBOForm.Freeze(true);
                IItemGroup businessObject =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.pf_ItemGroup) as
                        IItemGroup;
                (businessObject as UIUDOBean).LoadFromForm(SBOForm, true);

                // This follows the same flow as the add check, but uses the bean's update
                // validation.
                if (!(businessObject as UIUDOBean).LoadToFormBeforeUpdate(SBOForm))
                {
                    SetBubbleEvent(false, businessObject.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true);
                return;
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                SBOForm.Freeze(false);
            }
        }

        /// <summary>
        /// No work is done after an update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form SBOForm = ConnectionHolder.Application.Forms.ActiveForm;
            // The object is created outside the try, so a failure here is not turned into a
            // cancelled event, and the form has not been frozen yet.
            IItemGroup businessObject =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.pf_ItemGroup) as
                        IItemGroup;
            try
            {
                SBOForm.Freeze(true);

                (businessObject as UIUDOBean).LoadFromForm(SBOForm);

                // When deletion is refused, a status bar message and the object's error text are
                // both shown and the delete is cancelled. When it is allowed, SetBubbleEvent is
                // not called at all.
                if (!businessObject.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, businessObject.ErrorDescription);
                }
                return;
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                SBOForm.Freeze(false);
            }

        }

        /// <summary>
        /// The form is refilled from a freshly built object after a record loads, and any exception
        /// is passed to SetBubbleEvent with its message.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form SBOForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                SBOForm.Freeze(true);
                IItemGroup itemGroup =
                Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.pf_ItemGroup) as
                    IItemGroup;
                (itemGroup as UIUDOBean).LoadFromForm(SBOForm);

                (itemGroup as UIUDOBean).LoadToFormAfterLoad(SBOForm);

            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                SBOForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose type is exactly "DORBEFEN_OIGroup" reach the handlers
            // below; the comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
