/*
 * Handles the data events of the item text group form. Before add or update, each handler creates
 * a new document object from the factory, fills it from the active form and lets it check and
 * write back to the form; a false result cancels the event with the object's error text. Before
 * delete, the object decides whether deletion may go ahead, and after load or update the form is
 * refreshed from an object. Each handler freezes the form while it works and unfreezes it in
 * finally. Exceptions become a cancelled event with their message, except in the after-update
 * handler, which has no catch.
 */
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Enumerators;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Application.Menu;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events.Menu;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    /// <summary>
    /// The attribute names the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken as whichever form is active, not looked up by the event's FormUID
            // as the after-update handler does.
            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                oForm.Freeze(true);
                // A fresh object is created for every event and none is kept between calls, so the
                // form is the only carrier of state.
                IItemTextGroup pfObject = (ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemTxtGrp) as IItemTextGroup);

                (pfObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                // LoadFromForm must run first so that the object checks the values now on the
                // form.
                if (!(pfObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(oForm))
                {
                    base.SetBubbleEvent(false, pfObject.ErrorDescription);
                }
                else
                {
                    base.SetBubbleEvent(true);
                }

            }
            catch (System.Exception ex)
            {
                // Any exception, including one from the factory or the casts, cancels the add and
                // shows its message.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen after a failed check or
                // an exception.
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                oForm.Freeze(true);
                IItemTextGroup pfObject = (ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemTxtGrp) as IItemTextGroup);

                (pfObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                // This follows the same pattern as the add handler but uses the update-specific
                // check.
                if (!(pfObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(oForm))
                {
                    base.SetBubbleEvent(false, pfObject.ErrorDescription);
                }
                else
                {
                    base.SetBubbleEvent(true);
                }
            }
            catch (System.Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            // Unlike the other handlers, this one finds the form through the event's FormUID.
            Form oForm = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                oForm.Freeze(true);
                (ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemTxtGrp) as IItemTextGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                try
                {
                    // Item throws when the user data source does not exist yet. The catch then
                    // creates it as a short number of size 5 and sets the same value.
                    oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            // The object is created outside the try, so a factory failure here propagates to the
            // caller instead of cancelling the delete.
            IItemTextGroup pfObject = (ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemTxtGrp) as IItemTextGroup);
            try
            {
                oForm.Freeze(true);
                (pfObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                // When CanDelete returns true, SetBubbleEvent is not called and the event keeps
                // whatever bubble state the base class holds.
                if (!(pfObject as CylaLia.ProcessForce.API.Core.IUDOBean).CanDelete())
                {
                    base.SetBubbleEvent(false, pfObject.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                oForm.Freeze(true);
                // The object reads the loaded form and then writes itself back in the same call
                // sequence.
                IItemTextGroup pfObject = (ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemTxtGrp) as IItemTextGroup);

                (pfObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                (pfObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);

            }
            catch (System.Exception ex)
            {
                // Even in this after-event, a failure is reported through SetBubbleEvent with the
                // exception text.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ItemTxtGrp reach the overrides in this class; the match is
            // exact and case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
        }
    }
}
