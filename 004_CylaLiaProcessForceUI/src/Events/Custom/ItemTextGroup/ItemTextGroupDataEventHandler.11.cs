/*
 * Handles the data events of "DORBEFEN_ItemTxtGrp" forms by passing the form through an
 * item-text-group document object. Each handler makes a new document from the factory and fills it
 * from the form with LoadFromForm. It then lets the document validate the data or write it back to
 * the form, so no state is kept between events. The add, update and delete handlers cancel the
 * action through SetBubbleEvent(false, message) when the document rejects it or an exception is
 * thrown. Every handler freezes its form while it works and unfreezes it in finally.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Reads the form into the document, then LoadToFormBeforeAdd both checks the data and
        /// writes results back to the form. A false return cancels the add with the document's
        /// ErrorDescription, and a true return calls SetBubbleEvent() so the add goes on.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Acts on the active form, not on the form named by businessObjectInfo.FormUID as
            // OnFormDataUpdateAfter does.
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                activeForm.Freeze(true);
                IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty , ObjectTypes.DORBEFEN_ItemTxtGrpUDO) as IItemTextGroup;
                (itemTextGroup as UIUDOBean).LoadFromForm(activeForm);
                if (!(itemTextGroup as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                    SetBubbleEvent(false, (itemTextGroup as IUDOBean).ErrorDescription);
                else
                    SetBubbleEvent();
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when loading or
                // validation throws.
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Follows the same flow as the add handler, with validation done by
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                activeForm.Freeze(true);
                IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemTxtGrpUDO) as IItemTextGroup;
                (itemTextGroup as UIUDOBean).LoadFromForm(activeForm);
                if (!(itemTextGroup as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                    SetBubbleEvent(false, (itemTextGroup as IUDOBean).ErrorDescription);
                else
                    SetBubbleEvent();
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }     

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Looks up the form by the event's FormUID rather than taking the active form.
            var form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemTxtGrpUDO) as IItemTextGroup as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the "Load" user data source doesn't exist yet. The catch
                    // then adds it as a short number of size 5 and sets the same value, so later
                    // updates take the first path.
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so an exception from the factory isn't
            // turned into a bubble message.
            IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemTxtGrpUDO) as IItemTextGroup;
            try
            {
                activeForm.Freeze(true);

                (itemTextGroup as UIUDOBean).LoadFromForm(activeForm);
                // Only a failed CanDelete or an exception calls SetBubbleEvent here. When the
                // delete is allowed, no SetBubbleEvent call is made at all.
                if (!itemTextGroup.CanDelete())
                    SetBubbleEvent(false, itemTextGroup.ErrorDescription);
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                activeForm.Freeze(true);

                // After a record loads, the form's values go through the document and are written
                // straight back with LoadToForm.
                IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemTxtGrpUDO) as IItemTextGroup;
                (itemTextGroup as UIUDOBean).LoadFromForm(activeForm);
                (itemTextGroup as UIUDOBean).LoadToForm(activeForm);
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_ItemTxtGrp" are handled; the
            // comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
        }
    }
}
