using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting
{
    /// <summary>
    /// The screen shows the accounts line in its grid rscAcct, an account a row in the order of the line's account
    /// fields (the order of the screen's titles): the account code (acctCode), its format code (acctCode2, shown when
    /// the company's accounts are segmented) and name (acctName). The grid is read and written with the object.
    /// </summary>
    [UDOObject(ObjectTypes.BOResourcesAccounting, ObjectTypes.ResourcesAccounting)]
    public class ResourcesAccounting : UDOBean, IResourcesAccounting, UIUDOBean
    {
        /// <summary>
        /// Grid row i maps to AccountFields[i]: 24 time accounts (six each for queue, setup, run
        /// and stock) and three more, 27 in all. Rows past the 27th are ignored; with fewer rows,
        /// the later fields are neither read nor written.
        /// </summary>
        private static readonly string[] AccountFields =
        {
            "U_QueueTA", "U_QueueTFOA", "U_QueueTVOA", "U_QueueTVA", "U_QueueTFOVA", "U_QueueTVOVA",
            "U_SetupTA", "U_SetupTFOA", "U_SetupTVOA", "U_SetupTVA", "U_SetupTFOVA", "U_SetupTVOVA",
            "U_RunTA", "U_RunTFOA", "U_RunTVOA", "U_RunTVA", "U_RunTFOVA", "U_RunTVOVA",
            "U_StockTA", "U_StockTFOA", "U_StockTVOA", "U_StockTVA", "U_StockTFOVA", "U_StockTVOVA",
            "U_WIP", "U_WipOffPlAc", "U_ResOffPlAc",
        };

        private readonly ResourcesAccountingAccounts accounts;

        public ResourcesAccounting(string token) : base(token)
        {
            // The name "Accounts" is the one LoadToForm passes to LoadFromForm to load this
            // collection from the form.
            accounts = RegisterChild(new ResourcesAccountingAccounts(this), "Accounts");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ORAC"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORAC"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }

        public IResourcesAccountingAccounts Accounts
        {
            get { return accounts; }
        }

        void UIUDOBean.LoadFromForm(Form form)
        {
            LoadFromForm(form);
            ReadGrid(form);
        }

        void UIUDOBean.LoadFromForm(Form form, bool flushMatrices)
        {
            LoadFromForm(form, flushMatrices);
            ReadGrid(form);
        }

        /// <summary>Writes the object and its accounts to the form; an object read without its accounts (the header
        /// alone) shows the accounts line the form holds.</summary>
        void UIUDOBean.LoadToForm(Form form)
        {
            // An object read without lines would otherwise show an empty grid; loading the
            // Accounts child from the form keeps the line the form already holds.
            if (accounts.Count == 0)
            {
                LoadFromForm(form, "Accounts");
            }
            LoadToForm(form);
            WriteGrid(form);
        }

        private void ReadGrid(Form form)
        {
            DataTable grid = ((SAPbouiCOM.Grid)form.Items.Item("rscAcct").Specific).DataTable;
            // The row count is capped at the array's length, so both loops below stay within
            // AccountFields.
            int rows = System.Math.Min(grid.Rows.Count, AccountFields.Length);
            var codes = new string[rows];
            for (int i = 0; i < rows; i++)
            {
                codes[i] = System.Convert.ToString(grid.GetValue("acctCode", i)).Trim();
                string formatCode = System.Convert.ToString(grid.GetValue("acctCode2", i)).Trim();
                // A row with only a format code typed gets its AccountCode by looking the format
                // code up in OACT; no match leaves the row empty.
                if (codes[i].Length == 0 && formatCode.Length > 0)
                {
                    codes[i] = QueryManager.ExecuteSimpleQuery<string>(Token, "OACT", "AcctCode", "FormatCode", formatCode) ?? string.Empty;
                }
            }
            // A line is added only if some row holds a code, so an all-empty grid on an object
            // without lines changes nothing. With zero rows, TrueForAll on the empty array is true
            // and the method also returns.
            if (accounts.Count == 0)
            {
                if (System.Array.TrueForAll(codes, c => c.Length == 0))
                {
                    return;
                }
                accounts.Add();
            }
            // Only the first line is filled; any further lines are left as they are.
            accounts.SetCurrentLine(0);
            for (int i = 0; i < rows; i++)
            {
                accounts.FieldDictionary[AccountFields[i]].Value = codes[i];
            }
        }

        private void WriteGrid(Form form)
        {
            DataTable grid = ((SAPbouiCOM.Grid)form.Items.Item("rscAcct").Specific).DataTable;
            // Without lines, nothing is selected, and every row below is written blank.
            if (accounts.Count > 0)
            {
                accounts.SetCurrentLine(0);
            }
            for (int i = 0; i < System.Math.Min(grid.Rows.Count, AccountFields.Length); i++)
            {
                // Convert.ToString returns an empty string for a null value, so a field never set
                // shows as an empty row.
                string code = accounts.Count > 0 ? System.Convert.ToString(accounts.FieldDictionary[AccountFields[i]].Value) ?? string.Empty : string.Empty;
                grid.SetValue("acctCode", i, code);
                // Each row with a code makes two OACT queries, one for the format code and one for
                // the name; a code OACT does not know shows both as empty.
                grid.SetValue("acctCode2", i, code.Length == 0 ? string.Empty : QueryManager.ExecuteSimpleQuery<string>(Token, "OACT", "FormatCode", "AcctCode", code) ?? string.Empty);
                grid.SetValue("acctName", i, code.Length == 0 ? string.Empty : QueryManager.ExecuteSimpleQuery<string>(Token, "OACT", "AcctName", "AcctCode", code) ?? string.Empty);
            }
        }
    }

    public class ResourcesAccountingAccounts : ChildBeans<IResourcesAccountingAccounts>, IResourcesAccountingAccounts
    {
        public ResourcesAccountingAccounts(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RAC1"; }
        }

        /// <summary>
        /// Kept on the line but never shown in or read from the grid.
        /// </summary>
        public string U_Title { get { return Get<string>(); } set { Set(value); } }
        public string U_QueueTA { get { return Get<string>(); } set { Set(value); } }
        public string U_QueueTFOA { get { return Get<string>(); } set { Set(value); } }
        public string U_QueueTVOA { get { return Get<string>(); } set { Set(value); } }
        public string U_QueueTVA { get { return Get<string>(); } set { Set(value); } }
        public string U_QueueTFOVA { get { return Get<string>(); } set { Set(value); } }
        public string U_QueueTVOVA { get { return Get<string>(); } set { Set(value); } }
        public string U_SetupTA { get { return Get<string>(); } set { Set(value); } }
        public string U_SetupTFOA { get { return Get<string>(); } set { Set(value); } }
        public string U_SetupTVOA { get { return Get<string>(); } set { Set(value); } }
        public string U_SetupTVA { get { return Get<string>(); } set { Set(value); } }
        public string U_SetupTFOVA { get { return Get<string>(); } set { Set(value); } }
        public string U_SetupTVOVA { get { return Get<string>(); } set { Set(value); } }
        public string U_RunTA { get { return Get<string>(); } set { Set(value); } }
        public string U_RunTFOA { get { return Get<string>(); } set { Set(value); } }
        public string U_RunTVOA { get { return Get<string>(); } set { Set(value); } }
        public string U_RunTVA { get { return Get<string>(); } set { Set(value); } }
        public string U_RunTFOVA { get { return Get<string>(); } set { Set(value); } }
        public string U_RunTVOVA { get { return Get<string>(); } set { Set(value); } }
        public string U_StockTA { get { return Get<string>(); } set { Set(value); } }
        public string U_StockTFOA { get { return Get<string>(); } set { Set(value); } }
        public string U_StockTVOA { get { return Get<string>(); } set { Set(value); } }
        public string U_StockTVA { get { return Get<string>(); } set { Set(value); } }
        public string U_StockTFOVA { get { return Get<string>(); } set { Set(value); } }
        public string U_StockTVOVA { get { return Get<string>(); } set { Set(value); } }
        public string U_WIP { get { return Get<string>(); } set { Set(value); } }
        public string U_WipOffPlAc { get { return Get<string>(); } set { Set(value); } }
        public string U_ResOffPlAc { get { return Get<string>(); } set { Set(value); } }
    }
}
