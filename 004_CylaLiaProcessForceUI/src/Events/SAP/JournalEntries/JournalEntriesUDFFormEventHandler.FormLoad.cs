/*
 * Part of the journal entries UDF form event handler, reacting to form key-down, load and
 * menu-highlight events raised through the ApplicationItemEvent base. Each override shown forwards
 * the event unchanged to the base implementation. Two private helpers build UI pieces on an SAP
 * Business One form: one adds a positioned item, the other registers a choose-from-list on the
 * form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Mapping;
using CylaLia.ProcessForce.DAL;
using CylaLia.ProcessForce.Database;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Data.SqlClient;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    internal partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region ApplicationItemEvent events

        /// <summary>
        /// Forwards the event unchanged to the base handler, adding no behaviour of its own.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownBefore(FormUID, ref itemEvent);
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Creates the item under the given uid and then reads it back from the form's item
        /// collection by that same uid, so the position and visibility are set on the form's own
        /// item.
        /// </summary>
        private SAPbouiCOM.Item AddItemToForm(SAPbouiCOM.Form form, SAPbouiCOM.BoFormItemTypes boFormItemTypes, string uid, string caption, int top, int left, bool visible)
        {
            form.Items.Add(uid, boFormItemTypes);
            SAPbouiCOM.Item oItem = form.Items.Item(uid);
            oItem.Top = top;
            oItem.Left = left;
            oItem.Visible = visible;

            // The caption is applied only for buttons; for any other item type the caption
            // argument is ignored.
            if (boFormItemTypes.Equals(SAPbouiCOM.BoFormItemTypes.it_BUTTON))
            {
                ((SAPbouiCOM.Button)oItem.Specific).Caption = caption;
            }
            return oItem;
        }

        /// <summary>
        /// Registers a choose-from-list on the form; the uniqueID is the key the list is stored
        /// under.
        /// </summary>
        private void CreateChooseFromList(SAPbouiCOM.Form form, string uniqueID, string objectType, bool isMultiSelect)
        {
            // The creation parameters object is created through the application's CreateObject
            // rather than constructed directly.
            SAPbouiCOM.ChooseFromListCreationParams oCFLCreationParams = (SAPbouiCOM.ChooseFromListCreationParams)this.GetApplication().CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_ChooseFromListCreationParams);
            oCFLCreationParams.UniqueID = uniqueID;
            oCFLCreationParams.ObjectType = objectType;
            oCFLCreationParams.MultiSelection = isMultiSelect;
            form.ChooseFromLists.Add(oCFLCreationParams);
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

        #endregion ApplicationItemEvent events
    }
}
