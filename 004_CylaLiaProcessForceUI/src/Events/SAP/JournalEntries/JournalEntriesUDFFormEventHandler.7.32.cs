/*
 * Registers an item-event handler for the form type given in the EnableEvent attribute, and each
 * overridden form event passes straight to the base ApplicationItemEvent handling with the same
 * ref event, so any change the base makes reaches the caller. Two private helpers build UI parts
 * on a form: one adds and places an item, the other registers a choose-from-list.
 */
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    //MJE - Manual Journal Entry
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region FormEvents
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownBefore(FormUID, ref itemEvent);
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Adds the item first and then fetches it again by the same uid to set position and
        /// visibility; the caption is applied only to buttons, so it is ignored for every other
        /// item type.
        /// </summary>
        private SAPbouiCOM.Item AddItemToForm(Form form, BoFormItemTypes boFormItemTypes, string uid, string caption, int top, int left, bool visible)
        {
            form.Items.Add(uid, boFormItemTypes);

            SAPbouiCOM.Item item = form.Items.Item(uid);
            item.Top = top;
            item.Left = left;
            item.Visible = visible;
            if (boFormItemTypes.Equals(BoFormItemTypes.it_BUTTON))
                ((Button)item.Specific).Caption = caption;
            return item;
        }


        private void CreateChooseFromList(Form form, string uniqueID, string objectType, bool isMultiSelect)
        {
            // The creation parameters come from the application object and are added to the form's
            // ChooseFromLists only after UniqueID, ObjectType and MultiSelection are set.
            var cflCreationParams = ((ChooseFromListCreationParams)this.GetApplication().CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams));
            cflCreationParams.UniqueID = uniqueID;
            cflCreationParams.ObjectType = objectType;
            cflCreationParams.MultiSelection = isMultiSelect;
            form.ChooseFromLists.Add(cflCreationParams);
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadBefore(FormUID, ref itemEvent);
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightBefore(FormUID, ref itemEvent);
        }
        #endregion
    }
}
