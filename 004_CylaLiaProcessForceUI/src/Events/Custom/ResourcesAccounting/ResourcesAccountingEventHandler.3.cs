/*
 * Handles item events on the DORBEFEN_ORAC resources accounting form. When an item is pressed in
 * add mode and racCodBox is empty, it fills the rscAcct grid with one titled row per account field
 * of a new document's Accounts object, counted by reflection. A choose-from-list pick writes the
 * account code, name and format code into the clicked grid row, then round-trips the form through
 * a new document. Matrix loads are skipped while the Load user data source is positive, and each
 * skip lowers it by one.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using System;
using System.Collections.Generic;
using System.Reflection;
using static CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    class ResourcesAccountingEventHandler : ApplicationItemEvent
    {
        public ResourcesAccountingEventHandler()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                return;

            // Prefilling happens only while the code is empty, so rows already on a coded entry
            // are not rebuilt.
            var racCodBox = (form.Items.Item("racCodBox").Specific as SAPbouiCOM.EditText);

            if (!String.IsNullOrEmpty(racCodBox.Value))
                return;
            try
            {
                var resourceAccountingTitles = new ResourceAccountingTitles();
                form.Freeze(true);
                // Reflection over the runtime type of the Accounts object supplies the property
                // list that sets the number of grid rows.
                PropertyInfo[] accountsProps = ((object)(CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_T_ORAC) as IResourcesAccounting).Accounts).GetType().GetProperties();
                int count = GetAccountsCount(accountsProps);
                var dataTable = (form.Items.Item("rscAcct").Specific as SAPbouiCOM.Grid).DataTable;
                // Clearing the rows before adding count rows leaves the grid with exactly one row
                // per counted account field.
                dataTable.Rows.Clear();
                dataTable.Rows.Add(count);
                for (int i = 0; i < count; i++)
                {
                    // Row i takes the title that ResourceAccountingTitles returns for index i.
                    dataTable.SetValue("title", i, resourceAccountingTitles.GetTitle(i));
                }
            }
            finally
            {
                // Runs even when building the grid throws, so the form is always shown and unfrozen.
                form.Freeze(false);
                form.Visible = true;
            }
        }

        /// <summary>
        /// Counts the properties whose names start with U_, excluding U_Title and U_LineNum. For
        /// example, U_Title, U_LineNum, U_A, U_B and Code give 2.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int count = 0;
            foreach (var accountPropInfo in accountsProps)
            {
                if (accountPropInfo.Name.StartsWith("U_") && !accountPropInfo.Name.Equals("U_Title") && !accountPropInfo.Name.Equals("U_LineNum"))
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Defers entirely to the base implementation.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Uses itemEvent.Row as the data table row index, with no offset.
        /// </summary>
        private string GetAccountCode(ref PItemEvent itemEvent)
        {
            var dataTable = (itemEvent.CurrentForm.Items.Item("rscAcct").Specific as SAPbouiCOM.Grid).DataTable;
            return dataTable.GetValue("acctCode", itemEvent.Row).ToString();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // With Load at 2, two matrix loads are cancelled in a row, then loads run. A
                // missing source or a bad value is caught and lets the load run.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();

                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Only the first selected object is read. Values go into the grid row given by
        /// itemEvent.Row.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            form.Freeze(true);
            try
            {
                // When nothing is selected, the GetValue calls below throw and the catch ends the
                // handler.
                var sData = itemEvent.CFL_Event.SelectedObjects;
                var dataTable = (form.Items.Item("rscAcct").Specific as SAPbouiCOM.Grid).DataTable;

                string acctCode = sData.GetValue("AcctCode", 0).ToString();
                string acctName = sData.GetValue("AcctName", 0).ToString();
                string acctCode2 = sData.GetValue("FormatCode", 0).ToString();

                dataTable.SetValue("acctCode", itemEvent.Row, acctCode);
                dataTable.SetValue("acctName", itemEvent.Row, acctName);
                dataTable.SetValue("acctCode2", itemEvent.Row, acctCode2);

                // The form is unfrozen before the document round-trip. The finally block unfreezes
                // it again on every path.
                form.Freeze(false);

                API.Documents.Costing.ResourcesAccounting.ResourcesAccounting pfUdo = CreateDocument(string.Empty, ObjectTypes.UDO_T_ORAC);
                (pfUdo as UIUDOBean).LoadFromForm(form);
                (pfUdo as UIUDOBean).LoadToForm(form);
                // A form in OK mode is moved to update mode so the new account counts as a change.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                return;
            }
            catch (Exception exc)
            {
                // Any exception ends the handler quietly. Values already written to the grid stay
                // there.
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Limits these item events to the DORBEFEN_ORAC form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ORAC";
        }
    }
}
