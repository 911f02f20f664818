/*
 * Handles user interface events for the form type "DORBEFEN_BPRel", whose matrix shows business
 * partner relations kept in a model object. Every handler finds that model in the same way. It
 * reads the parent form ID from the current form, then asks FormDataHolder for the parent's
 * "manager" resource, so the parent must have registered it first. A right-click on the "iprBPRel"
 * matrix sets up the context menu, and the menu click that follows adds or deletes a relation in
 * the model. Choose-from-list picks write CardCodes into a row, the "1" button calls Update on the
 * model, and closing the form clears the parent's "ChildFrmID" value.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent("DORBEFEN_BPRel")]
    internal class BusinessPartnerRelationsContextMenuEventHandler : Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            MatrixContextMenuManager.ContextMenuEventType eventType = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);

            // Only the enum's zero value and Delete are acted on; any other context-menu click
            // leaves the model and the form untouched.
            if (eventType == 0 || eventType == CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                string parentFormUID = BusinessPartnerRelationsForm.GetParentFormId(menuEvent.CurrentForm);

                // The model belongs to the parent form, so edits made here go to the object the
                // parent holds under the "manager" key; the as cast gives null if that resource is
                // of another type.
                IBusinessPartnerRelationsModel model = (FormDataHolder.GetResource(parentFormUID, "manager") as IBusinessPartnerRelationsModel);

                // Matrix row the context menu was opened on; only the Delete case uses it.
                Int32 rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);

                switch (eventType)
                {
                    case MatrixContextMenuManager.ContextMenuEventType.Add:
                        {
                            model.AddBusinessPartnerRelation();
                            break;
                        }
                    case MatrixContextMenuManager.ContextMenuEventType.Delete:
                        {
                            model.DeleteBusinessPartnerRelation(rowNo);
                            break;
                        }
                }

                // Model changes bypass the form's own data sources, so the form is moved from OK
                // to Update mode by hand to make the "1" button save them; other modes are left as
                // they are.
                if (menuEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                    menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }
    }

    [EnableEvent("DORBEFEN_BPRel")]
    internal class BusinessPartnerRelationsContextMenuInitializer : Core.UI.Events.ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Only right-clicks on the relations matrix of this form type get the custom context
            // menu.
            if (formTypeEx == "DORBEFEN_BPRel"
                && eventInfo.ItemUID == "iprBPRel")
            {
                // The matrix collection is shared state inside MatrixContextMenuManager and is
                // built once, on the first right-click that reaches this point.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }

                MenuItem menuItem = Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menuItem);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ItemPrp")
            {
                MenuItem menuItem = Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
            }
        }
    }

    [EnableEvent("DORBEFEN_BPRel")]
    internal class BusinessPartnersRelationEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string customItemUID = itemEvent.ItemUID;
            switch (customItemUID)
            {
                // Item "1" is the form's main button; its after-press event hands saving to the
                // model, and does nothing if no model is registered for the parent form.
                case "1":
                    {
                        // Update
                        IBusinessPartnerRelationsModel model = (FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel);
                        if (model != null)
                        {
                            model.Update();
                        }
                        break;
                    }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A choose-from-list closed without a selection has null SelectedObjects, so nothing
            // is changed.
            if (itemEvent.CFL_Event.SelectedObjects == null)
                return;
            ChooseFromListEvent cflE = itemEvent.CFL_Event;
            string cflUID = cflE.ChooseFromListUID;
            switch (cflUID)
            {
                case "CFL_CardCode":
                    {
                        IBusinessPartnerRelationsModel model = (FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel);
                        if (model == null)
                        {
                            return;
                        }
                        List<string> businessPartnersRelations = new List<string>();
                        // Each selected row adds its CardCode, so picking three partners gives a
                        // list of three codes for the clicked matrix row.
                        for (int searchedValueIterator = 0; searchedValueIterator < cflE.SelectedObjects.Rows.Count; searchedValueIterator++)
                        {
                            businessPartnersRelations.Add((string)cflE.SelectedObjects.GetValue("CardCode", searchedValueIterator));
                        }

                        model.UpdateBusinessPartnerRelation(itemEvent.Row, businessPartnersRelations);
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                            itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        break;
                    }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts the item handlers in this class to this form type.
            return itemEvent.FormTypeEx == "DORBEFEN_BPRel";
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // ParentUID holds the UID of the form that opened this one; a blank value means there
            // is no parent to update.
            string callingFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
            if (!string.IsNullOrWhiteSpace(callingFormUID))
            {
                var foreignFormDS = Core.Connection.ConnectionHolder.Application.Forms.Item(callingFormUID).DataSources;
                var foreignFormUDS = foreignFormDS.UserDataSources;

                var childFormIdUDS = foreignFormUDS.Item("ChildFrmID");

                // Empties the parent's ChildFrmID value once this form closes.
                childFormIdUDS.Value = string.Empty;

                // The COM wrappers for the parent's data sources are released explicitly after the
                // value is written.
                Memory.ReleaseComObject(foreignFormDS, foreignFormUDS, childFormIdUDS);
            }
        }
    }
}
