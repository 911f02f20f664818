/*
 * Handles events for the form whose type is "392". Before the form loads, it adds a hidden linked
 * button. Pressing that button takes the entry's TransId, looks it up in three user tables in a
 * fixed order and opens the first related document it finds. When the form is activated, four
 * fields on its attached user-defined-fields form are disabled. Each event also checks a
 * pending-update flag and form UID, and clears them on the first event from the matching form.
 */
using System;
using System.Collections.Generic;

using SAPbouiCOM;


using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.DBDataSources;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.DataBrowsers;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("392")]
    class JournalEntriesEventHandler : ApplicationItemEvent
    {

        public JournalEntriesEventHandler() {            
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is reset before SetMatrixData runs, so the pending update is taken at most
            // once, on the first event from that form.
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                UpdateNeeded = false;

                // The values are copied to a local before the field is set to null, so
                // SetMatrixData still receives them.
                List<CylaLia.Core.UI.Tools.ChooseFromListValue> cr = cfltoUpdate;

                FormUIDToUpdate = "";
                cfltoUpdate = null;

                SetMatrixData(cr, FormUID);
               
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The stored form is reused later by OnItemPressedBefore for "lBaseRef", so that
            // handler relies on an activation having happened first.
            form = itemEvent.CurrentForm;
            #region UDF Form
            if (itemEvent.FormTypeEx == "392")
            {
                // An empty UDFFormUID means no user-defined-fields form is open, and then nothing
                // is disabled.
                if(!string.IsNullOrEmpty(form.UDFFormUID))
                {
                    Form UDFform = ConnectionHolder.Application.Forms.Item(form.UDFFormUID);
                    EnableDisableUDFFormItem(ref UDFform, "U_TransType", false);
                    EnableDisableUDFFormItem(ref UDFform, "U_BaseRef", false);
                    EnableDisableUDFFormItem(ref UDFform, "U_BaseJERef", false);
                    EnableDisableUDFFormItem(ref UDFform, "U_IsCA", false);
                }
            }


            #endregion

        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            // The button is added before the form loads so it already exists when "PfLink" presses
            // arrive.
            AddPFLinkedButton(frm);

        }
        private void AddPFLinkedButton(SAPbouiCOM.Form frm)
        {         
            // Freezing stops the form from repainting during the changes, and the finally block
            // unfreezes it even if Add throws, for example on a second "PfLink" uid.
            frm.Freeze(true);
            try
            {

                // Item "4" supplies the position and size, so the new button sits exactly over it
                // while staying hidden.
                var itemBase = (SAPbouiCOM.Item)frm.Items.Item("4");
                var item = (SAPbouiCOM.Item)frm.Items.Add("PfLink", BoFormItemTypes.it_LINKED_BUTTON);
                item.Left = itemBase.Left;
                item.Top = itemBase.Top;
                item.Width = itemBase.Width;
                item.Height = itemBase.Height;
                item.LinkTo = "5";
                item.Visible = false;
                ((LinkedButton)item.Specific).LinkedObject = BoLinkedObject.lf_JournalPosting;
            }
            finally
            {                
                frm.Freeze(false);              
            }
        }
        /// <summary>
        /// The item is added and then fetched again by uid to set its top, left and visibility. A
        /// caption is applied only when the type is it_BUTTON, so other types ignore the caption
        /// argument.
        /// </summary>
        private Item AddItemToForm(Form form, BoFormItemTypes boFormItemTypes, string uid, string caption, int top, int left, bool visible)
        {

            form.Items.Add(uid, boFormItemTypes);

            SAPbouiCOM.Item oItemToTreat = form.Items.Item(uid);

            oItemToTreat.Top = top;
            oItemToTreat.Left = left;
            oItemToTreat.Visible = visible;

            if (boFormItemTypes.Equals(BoFormItemTypes.it_BUTTON))
            {
                ((Button)oItemToTreat.Specific).Caption = caption;
            }

            return oItemToTreat;
        }

        /// <summary>
        /// The creation params come from the application's CreateObject and are added to the form's
        /// collection, so uniqueID must not already exist on that form.
        /// </summary>
        private void CreateChooseFromList(Form form, string uniqueID, string objectType, bool isMultiSelect)
        {
            SAPbouiCOM.ChooseFromListCollection oCFLs = null;
            oCFLs = (SAPbouiCOM.ChooseFromListCollection)form.ChooseFromLists;

            SAPbouiCOM.ChooseFromListCreationParams oCFLCreationParams = null;
            oCFLCreationParams = (SAPbouiCOM.ChooseFromListCreationParams)GetApplication().CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_ChooseFromListCreationParams);

            oCFLCreationParams.UniqueID = uniqueID;
            oCFLCreationParams.ObjectType = objectType;

            oCFLCreationParams.MultiSelection = isMultiSelect;

            oCFLs.Add(oCFLCreationParams);
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.FormType == 392)
            {
                // The link target comes from U_TransType in row 0 of OJDT. When that value is
                // empty, the button keeps whatever linked object type it already had.
                if(Bubble && itemEvent.ItemUID=="lBaseRef")
                {
                    
                    Item oItem= form.Items.Item("lBaseRef");
                    oItem.LinkTo = "eBaseRef";
                    LinkedButton linkedButton = oItem.Specific as LinkedButton;

                    var link = form.DataSources.DBDataSources.Item("OJDT").GetValue("U_TransType", 0).ToString().Trim();

                    if (!string.IsNullOrEmpty(link)) { 
                        linkedButton.LinkedObjectType = link;
                    }
                }
            }
            // A TransId that fails to parse or is not positive gives nothing to open. Bubbling is
            // cancelled either way, so the default handling of "PfLink" never runs.
            if (itemEvent.ItemUID == "PfLink")
            {
                string transId = itemEvent.CurrentForm.DataSources.DBDataSources.Item("OJDT").GetValue("TransId", 0);
                int transInt = 0;
                int.TryParse(transId, out transInt);
                if (transInt > 0)
                {
                    OpenPFForm(transInt);
                }

                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// The result field DocEntry is set once and kept for all three queries. The first table
        /// tried matches U_OperType "30" and U_OperEntry equal to TransID. The next two match
        /// U_TransId. The first table with a row wins, and if none has one, nothing opens.
        /// </summary>
        private void OpenPFForm(int TransID)
        {
           
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_MOR5";
            qm.SetSimpleResultFields("DocEntry");
            qm.SetSimpleWhereFields("U_OperType", "U_OperEntry");
            var recordSet = qm.ExecuteSimpleParameters(string.Empty, "30", TransID);

            if (recordSet.RecordCount > 0) {
                string PFLink = recordSet.Fields.Item(0).Value.ToString();
                FormOpener.OpenDocumentForm("DORBEFEN_6", PFLink, ObjectTypes.oOutput);
                return;
            }

            // Only the where fields are replaced here. The result field stays DocEntry, so
            // Fields.Item(0) still reads it.
            qm.SetSimpleWhereFields("U_TransId");
            qm.SimpleTableName = "@DORBEFEN_OOTR";
            var recordSetOOTR = qm.ExecuteSimpleParameters(string.Empty,TransID);
            if (recordSetOOTR.RecordCount > 0)
            {
                string PFLink = recordSetOOTR.Fields.Item(0).Value.ToString();
                FormOpener.OpenDocumentForm("DORBEFEN_86", PFLink, ObjectTypes.oInventoryTransferRequest);
                return;
            }

            // The U_TransId condition set for the previous table is reused, so only the table name
            // changes.
            qm.SimpleTableName = "@DORBEFEN_OATR";
            var recordSetOATR = qm.ExecuteSimpleParameters(string.Empty, TransID);
            if (recordSetOATR.RecordCount > 0)
            {
                string PFLink = recordSetOATR.Fields.Item(0).Value.ToString();
                FormOpener.OpenDocumentForm("DORBEFEN_87", PFLink, ObjectTypes.oInventoryTransfers);
                return;
            }

        }
        /// <summary>
        /// Input that does not parse gives 0, so "12a" returns 0 and "42" returns 42.
        /// </summary>
        private int ConvertStringToInt(string draftKey)
        {
            int docNum = 0;
            Int32.TryParse(draftKey, out docNum);

            return docNum;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose FormTypeEx is the string "392" reach this handler's overrides.
            return itemEvent.FormTypeEx.Equals("392");
        }

        private void SetMatrixData(List<CylaLia.Core.UI.Tools.ChooseFromListValue> cflValues, string formUID)
        {         
        }

        private void EnableDisableUDFFormItem(ref Form form, string itemUID, bool enable)
        {
            form.Items.Item(itemUID).Enabled = enable;
        }
        /// <summary>
        /// The XML path is built from the process's current directory, so the file is found only
        /// when that directory holds the UI\Forms folder. The uid attribute of the form action node
        /// is set to formUID before the batch is loaded.
        /// </summary>
        private void UpdateFormByXML(string formUID)
        {
            try
            {
                string formPath = "Application/forms/action/form/@uid";

                String myPath = System.Environment.CurrentDirectory;

                string xmlFile = myPath + @"\UI\Forms\SAP\JournalEntries\DORBEFEN_JournalEntriesForm.xml";

                var doc = new System.Xml.XmlDocument();
                doc.Load(xmlFile);
                // When the XPath matches no node, SelectSingleNode returns null and setting
                // InnerText throws a NullReferenceException.
                doc.SelectSingleNode(formPath).InnerText = formUID;

                var xmlString = doc.InnerXml.ToString();

                ConnectionHolder.Application.LoadBatchActions(ref xmlString);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
