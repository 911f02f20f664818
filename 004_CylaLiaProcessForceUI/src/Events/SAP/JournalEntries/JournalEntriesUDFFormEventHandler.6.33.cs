/*
 * Handles UI events for the form type named in the attribute below. Key-down and form-load events
 * go straight to the base handler, while menu-highlight events are dropped. Two private helpers
 * build form controls: one adds an item and places it, and the other registers a choose-from-list
 * on the form through the application's object factory.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using BoFormMode = SAPbouiCOM.BoFormMode;
using Form = SAPbouiCOM.Form;
using FormsApplication = System.Windows.Forms.Application;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownBefore(FormUID, ref itemEvent);
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadAfter(FormUID, ref itemEvent);
        }
        private Item AddItemToForm(SAPbouiCOM.Form form, SAPbouiCOM.BoFormItemTypes boFormItemTypes, string uid, string caption, int top, int left, bool visible)
        {
            form.Items.Add(
                uid,
                boFormItemTypes);
            // The new item is looked up by uid after Add so its position and visibility can be
            // set, so uid must be unique on the form.
            var newItem = form.Items.Item(uid);
            newItem.Top = top;
            newItem.Left = left;
            newItem.Visible = visible;

            // Only buttons get the caption; for any other item type the caption argument is
            // ignored.
            if (boFormItemTypes.Equals(BoFormItemTypes.it_BUTTON))
                (newItem.Specific as Button).Caption = caption;
            return newItem;
        }

        private void CreateChooseFromList(SAPbouiCOM.Form form, string uniqueID, string objectType, bool isMultiSelect)
        {
            ChooseFromListCreationParams oCFLCreationParams = (ChooseFromListCreationParams)GetApplication().CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams);
            oCFLCreationParams.UniqueID = uniqueID;
            oCFLCreationParams.ObjectType = objectType;
            oCFLCreationParams.MultiSelection = isMultiSelect;
            // The list is addressed later by uniqueID, which must not repeat on the form.
            form.ChooseFromLists.Add(oCFLCreationParams);
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Empty on purpose here: highlight events are not passed to the base handler.
        /// </summary>
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
