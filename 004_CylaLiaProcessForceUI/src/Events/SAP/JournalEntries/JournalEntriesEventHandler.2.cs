/*
 * Handles SAP Business One UI events for forms of type "392", whose data sits in an OJDT data
 * source. On load it adds a hidden linked button, "PfLink", over item "4". On activation it stores
 * the form and locks four fields on the attached user-defined-fields form. On item press it points
 * the "lBaseRef" link at the object type held in U_TransType. For "PfLink" it looks up the TransId
 * in three user tables and opens the first matching document form. The press handler reads the
 * form stored at activation, so it relies on an earlier activate event.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.SAP.None;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent("392")]
    internal class JournalEntriesEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Last activated form, set in OnFormActivateAfter and read by OnItemPressedBefore when
        /// "lBaseRef" is pressed.
        /// </summary>
        private Form form;
        /// <summary>
        /// Together with FormUIDToUpdate and cfltoUpdate, this forms a one-shot pending request
        /// that OnEveryEvent consumes for the matching form UID.
        /// </summary>
        private bool UpdateNeeded;
        private string FormUIDToUpdate = "";
        private List<CylaLia.Core.UI.Tools.ChooseFromListValue> cfltoUpdate;

        /// <summary>
        /// Read anew on every access, so it always reflects the current bubble flag rather than a
        /// cached value.
        /// </summary>
        private bool Bubble => GetBubbleEvent();

        public JournalEntriesEventHandler()
        {
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                // The pending state is cleared before SetMatrixData runs, so an event raised
                // during that call cannot apply the same values a second time.
                UpdateNeeded = false;
                var v = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                SetMatrixData(v, FormUID);
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            form = itemEvent.CurrentForm;
            // Runs only when a user-defined-fields form is attached; its UID is then used to look
            // that form up.
            if (itemEvent.FormTypeEx == "392" && !string.IsNullOrEmpty(form.UDFFormUID))
            {
                Form udfForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(form.UDFFormUID);
                EnableDisableUDFFormItem(ref udfForm, "U_TransType", false);
                EnableDisableUDFFormItem(ref udfForm, "U_BaseRef", false);
                EnableDisableUDFFormItem(ref udfForm, "U_BaseJERef", false);
                EnableDisableUDFFormItem(ref udfForm, "U_IsCA", false);
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;

            // Added in the before-load phase, so the button is part of the form by the time it is
            // shown.
            AddPFLinkedButton(frm);
        }

        private void AddPFLinkedButton(Form frm)
        {
            // Freezing suppresses repaints while the item is added. The finally block unfreezes
            // the form even if item "4" is missing or adding "PfLink" throws.
            frm.Freeze(true);
            try
            {
                var refItem = frm.Items.Item("4");
                var item = frm.Items.Add("PfLink", BoFormItemTypes.it_LINKED_BUTTON);

                // Copies item "4"'s position and size, so the hidden button occupies the same spot
                // and is linked to item "5".
                item.Left = refItem.Left;
                item.Top = refItem.Top;
                item.Width = refItem.Width;
                item.Height = refItem.Height;
                item.LinkTo = "5";

                item.Visible = false;

                (item.Specific as LinkedButton).LinkedObject = BoLinkedObject.lf_JournalPosting;
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// The caption is set only for buttons, because casting Specific to Button would fail for
        /// other item types.
        /// </summary>
        private Item AddItemToForm(SAPbouiCOM.Form form, BoFormItemTypes boFormItemTypes, string uid, string caption, int top, int left, bool visible)
        {
            form.Items.Add(uid, boFormItemTypes);
            Item item = form.Items.Item(uid);
            item.Top = top;
            item.Left = left;
            item.Visible = visible;

            if (boFormItemTypes.Equals(BoFormItemTypes.it_BUTTON))
            {
                ((Button)item.Specific).Caption = caption;
            }

            return item;
        }

        private void CreateChooseFromList(Form form, string uniqueID, string objectType, bool isMultiSelect)
        {
            // Creation parameters come from the application's object factory and are then
            // registered on the form under the given unique ID.
            SAPbouiCOM.ChooseFromListCreationParams oCFLCreationParams = (SAPbouiCOM.ChooseFromListCreationParams)(GetApplication().CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams));
            oCFLCreationParams.UniqueID = uniqueID;
            oCFLCreationParams.ObjectType = objectType;
            oCFLCreationParams.MultiSelection = isMultiSelect;
            form.ChooseFromLists.Add(oCFLCreationParams);
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The Bubble check means that if an earlier handler cancelled this press, the link is
            // not retargeted.
            if (itemEvent.FormType == 392 && Bubble)
            {
                if (itemEvent.ItemUID == "lBaseRef")
                {
                    Item baseRef = form.Items.Item("lBaseRef");
                    baseRef.LinkTo = "eBaseRef";

                    dynamic specific = baseRef.Specific;
                    LinkedButton baseRefButton = specific;
                    // The value is trimmed first. If it is empty, the button keeps whatever
                    // LinkedObjectType it already had.
                    string baseRefObjectType = form.DataSources.DBDataSources.Item("OJDT").GetValue("U_TransType", 0).ToString().Trim();

                    if (!string.IsNullOrEmpty(baseRefObjectType))
                    {
                        baseRefButton.LinkedObjectType = baseRefObjectType;
                    }
                }
            }

            // This branch has no form-type check of its own and depends on HandleEvent having
            // filtered to "392".
            if (itemEvent.ItemUID == "PfLink")
            {
                string sDraftKey = itemEvent.CurrentForm.DataSources.DBDataSources.Item("OJDT").GetValue("TransId", 0);
                int draftKey = ConvertStringToInt(sDraftKey);
                // ConvertStringToInt yields 0 for non-numeric text, so only a positive TransId
                // opens a form. The event is cancelled either way.
                if (draftKey > 0)
                {
                    OpenPFForm(draftKey);
                }

                SetBubbleEvent(false);
            }
        }

        private void OpenPFForm(int TransID)
        {
            {
                //@DORBEFEN_MOR5 Joural statement
                var qr = new QueryManager();
                qr.SimpleTableName = "@DORBEFEN_MOR5";
                qr.SetSimpleResultFields("DocEntry");
                qr.SetSimpleWhereFields("U_OperType", "U_OperEntry");
                var rs = qr.ExecuteSimpleParameters(string.Empty, "30", TransID);
                if (rs.RecordCount > 0)
                {
                    // Only the DocEntry from the first returned row is used.
                    string docEntry = rs.Fields.Item(0).Value.ToString();
                    FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationJournalStatement);
                    return;
                }
                // This replaces the previous where fields while the result field DocEntry stays
                // set.
                qr.SetSimpleWhereFields("U_TransId");
                qr.SimpleTableName = "@DORBEFEN_OOTR";

                var rs1 = qr.ExecuteSimpleParameters(string.Empty, TransID);
                if (rs1.RecordCount > 0)
                {
                    string docEntry = rs1.Fields.Item(0).Value.ToString();
                    FormOpener.OpenDocumentForm("DORBEFEN_86", docEntry, CylaLia.ProcessForce.API.Core.ObjectTypes.IssueForProduction);
                    return;
                }
                // Only the table changes here; the U_TransId condition from the previous step is
                // reused.
                qr.SimpleTableName = "@DORBEFEN_OATR";
                var rs2 = qr.ExecuteSimpleParameters(string.Empty, TransID);

                if (rs2.RecordCount > 0)
                {
                    string docEntry = rs2.Fields.Item(0).Value.ToString();
                    FormOpener.OpenDocumentForm("DORBEFEN_87", docEntry, CylaLia.ProcessForce.API.Core.ObjectTypes.ReceiptFromProduction);
                    return;
                }
            }
        }

        private int ConvertStringToInt(string draftKey)
        {
            int iDraftKey = 0;
            // On failure, including null, empty or out-of-range text, TryParse leaves 0.
            int.TryParse(draftKey, out iDraftKey);
            return iDraftKey;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // An exact, case-sensitive match on "392" decides whether this handler receives the
            // event at all.
            return itemEvent.FormTypeEx.Equals("392");
        }

        private void SetMatrixData(List<CylaLia.Core.UI.Tools.ChooseFromListValue> cflValues, string formUID)
        {
        }

        private void EnableDisableUDFFormItem(ref Form form, string itemUID, bool enable)
        {
            form.Items.Item(itemUID).Enabled = enable;
        }

        private void UpdateFormByXML(string formUID)
        {
            try
            {
                // The uid attribute of the action's form node is overwritten with formUID, so the
                // batch actions target that form.
                string xPathString = @"Application/forms/action/form/@uid";
                // The path is built from the process's current directory, not from the assembly
                // location.
                string xmlPath = string.Concat(Environment.CurrentDirectory, @"\UI\Forms\SAP\JournalEntries\DORBEFEN_JournalEntriesForm.xml");
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                // With the resolver cleared, external entities and DTDs referenced by the file are
                // not fetched.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(xmlPath);
                xmlDoc.SelectSingleNode(xPathString).InnerText = formUID;
                string xmlString = xmlDoc.InnerXml.ToString();

                ConnectionHolder.Application.LoadBatchActions(ref xmlString);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
