/*
 * Checks item classification group form data before add, update and delete, and refreshes the form
 * after a record loads. Each handler takes the active form and freezes it. It builds a fresh item
 * classification group object through the factory, fills that object from the form, then asks it
 * to check the data or write back to the form. The boolean result decides whether the event
 * bubbles on; if not, the object's error text or the exception message is passed along. The freeze
 * is released in a finally block, so the form redraws even when a step throws.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// The attribute value is the same string HandleEvent compares against, so registration and
    /// filtering name the same form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the active form rather than from businessObjectInfo, so the
            // handler acts on whichever form has focus when the event fires.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // A new object is created on every event with an empty first argument, so no state
                // carries over between events and the form is the only data source.
                IItemClassificationGroup vObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (vObject as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add and shows ErrorDescription from the same object
                // that ran the check.
                if (!(vObject as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, vObject.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }

            catch (System.Exception ex)
            {
                // An exception from the factory, the load or the check also cancels the add, with
                // the exception message shown.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing runs once an add has gone through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemClassificationGroup vObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (vObject as UIUDOBean).LoadFromForm(form);
                // This uses the same steps as the add path, with the update-specific check
                // deciding the outcome.
                if (!(vObject as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, vObject.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }

            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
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

            // Here the object is created before the try, so an exception from the factory is not
            // caught by this handler.
            IItemClassificationGroup vObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;

            try
            {
                form.Freeze(true);
                (vObject as UIUDOBean).LoadFromForm(form);
                // SetBubbleEvent is only called when deletion is refused; on success the event is
                // left as it was.
                if (!vObject.CanDelete())
                {
                    SetBubbleEvent(false, vObject.ErrorDescription);
                }
            }

            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // The loaded record is read from the form and then written back through
                // LoadToForm, which lets the object reshape what the form shows after each load.
                IItemClassificationGroup vObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (vObject as UIUDOBean).LoadFromForm(form);
                (vObject as UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only forms whose FormTypeEx is "DORBEFEN_ItemClasGrp" are handled here; the match is exact
        /// and case-sensitive, so data events from every other form are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
