using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.CostAccounting.Settings;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.CostAccounting
{
    /// <summary>
    /// Cost accounting of journal entries: the journal entry of a purchase invoice, goods receipt
    /// PO or goods issue is split, line by line, by the distribution rule of the cost accounting
    /// dimension (U_CADimId in the configuration) onto the rule's cost centres. Each centre's share
    /// is posted in an additional journal entry on the centre's account against its contra account;
    /// the entry's user fields link it back to the source document, journal entry and line.
    /// </summary>
    public class CostAccounting
    {
        const string ConfigurationTable = "@DORBEFEN_CONFIG";
        const string DimensionField = "U_CADimId";
        const string CentreAccountField = "U_CT_Acct5";
        const string CentreContraAccountField = "U_CT_ContrAcct";
        const string Yes = "Y";

        readonly string token;
        readonly CallTypes callType;
        int dimension;

        public string DistributionRuleColumnName { get; private set; }

        /// <summary>
        /// Reads the cost accounting dimension; usingDP tells whether cost accounting by
        /// distribution rules is in use.
        /// </summary>
        public CostAccounting(ref bool usingDP)
            : this(string.Empty, CallTypes.DIAPI, ref usingDP)
        {
        }

        /// <summary>
        /// After a document is added through the client: posts its cost accounting entry.
        /// </summary>
        public CostAccounting(PBusinessObjectInfo businessObjectInfo, ref bool inPF)
            : this(string.Empty, CallTypes.UIAPI, ref inPF)
        {
            if (inPF && HandledDocument(businessObjectInfo.Type) != null)
                Run(() => PostDocument(GetDocEntryFromXML(businessObjectInfo.ObjectKey), businessObjectInfo.Type));
        }

        /// <summary>
        /// Posts the cost accounting entry of the document docEntry of object type objType.
        /// </summary>
        public CostAccounting(string token, int docEntry, string objType, ref bool inPF)
            : this(token, CallTypes.DIAPI, ref inPF)
        {
            if (inPF)
                Run(() => PostDocument(docEntry, objType));
        }

        /// <summary>
        /// After the distribution rules of journal entry transId were changed: what cost accounting
        /// posted for each line in changedLines (Line_ID, rule before the change) is brought to the
        /// split by the line's rule now.
        /// </summary>
        public CostAccounting(string token, int transId, Dictionary<int, string> changedLines, ref bool usingDP)
            : this(token, CallTypes.DIAPI, ref usingDP)
        {
            if (usingDP)
                Run(() => RepostLines(transId, changedLines));
        }

        CostAccounting(string token, CallTypes callType, ref bool usingDP)
        {
            this.token = token;
            this.callType = callType;
            int.TryParse(QueryManager.ExecuteSimpleQuery<string>(token, ConfigurationTable, DimensionField), out dimension);
            usingDP = dimension > 0;
        }

        /// <summary>
        /// The column that holds the distribution rule of the cost accounting dimension: on
        /// journal entry lines ProfitCode for dimension 1, OcrCode2..5 for the others; on document
        /// lines OcrCode, OcrCode2..5. Empty while no dimension is set.
        /// </summary>
        public void SetDistributionRuleColumnName(BoObjectTypes objectType)
        {
            if (dimension <= 0)
                DistributionRuleColumnName = string.Empty;
            else if (dimension == 1)
                DistributionRuleColumnName = objectType == BoObjectTypes.oJournalEntries ? "ProfitCode" : "OcrCode";
            else
                DistributionRuleColumnName = "OcrCode" + dimension.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The key of an object key XML (DocEntry, TransId, ...): the value of its first field.
        /// </summary>
        public int GetDocEntryFromXML(string objectKey)
        {
            var key = XDocument.Parse(objectKey).Root;
            var field = key.Elements().FirstOrDefault() ?? key;
            return int.Parse(field.Value.Trim(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Before an updated document's entries are rebuilt: reverses what cost accounting posted
        /// for it. True when the document type is one cost accounting handles.
        /// </summary>
        public bool UpdatePaymentDocumentAdditionalJournalEntries(int objType, int docEntry)
        {
            var document = HandledDocument(objType.ToString(CultureInfo.InvariantCulture));
            if (document == null)
                return false;
            foreach (var header in SourceEntries(document, docEntry))
                Sync(header, lineId => true, false);
            return true;
        }

        /// <summary>
        /// The settings of a document type cost accounting handles, else null.
        /// </summary>
        static IDocument HandledDocument(string objType)
        {
            int type;
            if (!int.TryParse(objType, out type))
                return null;
            var document = new Settings.Documents((BoObjectTypes)type).Document;
            return document != null && document.Active ? document : null;
        }

        void PostDocument(int docEntry, string objType)
        {
            var document = HandledDocument(objType);
            if (document == null)
                return;
            foreach (var header in SourceEntries(document, docEntry))
                Sync(header, lineId => true, true);
        }

        void RepostLines(int transId, Dictionary<int, string> changedLines)
        {
            var source = new QueryManager();
            source.SimpleTableName = "OJDT";
            source.SetSimpleResultFields(new string[] { "TransType", "CreatedBy", "RefDate" });
            source.SetSimpleWhereFields(new string[] { "TransId" });
            var rs = source.ExecuteSimpleParameters(token, transId);
            Header header;
            try
            {
                if (rs.RecordCount == 0)
                    throw new CostAccountingException(string.Format("Journal entry {0} not found", transId));
                header = new Header
                {
                    TransType = Convert.ToString(rs.Fields.Item("TransType").Value).Trim(),
                    BaseRef = Convert.ToInt32(rs.Fields.Item("CreatedBy").Value),
                    TransId = transId,
                    RefDate = rs.Fields.Item("RefDate").Value as DateTime?
                };
            }
            finally
            {
                rs.Dispose();
            }
            if (HandledDocument(header.TransType) == null)
                return;
            Sync(header, changedLines.ContainsKey, true);
        }

        /// <summary>
        /// The journal entries the document's posting made (OJDT TransType and CreatedBy).
        /// </summary>
        List<Header> SourceEntries(IDocument document, int docEntry)
        {
            var headers = new List<Header>();
            var source = new QueryManager();
            source.SimpleTableName = "OJDT";
            source.SetSimpleResultFields(new string[] { "TransId", "RefDate" });
            source.SetSimpleWhereFields(new string[] { "TransType", "CreatedBy" });
            var rs = source.ExecuteSimpleParameters(token, document.ObjectTypeNumber, docEntry);
            try
            {
                rs.MoveFirst();
                while (!rs.EoF)
                {
                    headers.Add(new Header { TransType = document.ObjectTypeNumber, BaseRef = docEntry, TransId = Convert.ToInt32(rs.Fields.Item("TransId").Value), RefDate = rs.Fields.Item("RefDate").Value as DateTime? });
                    rs.MoveNext();
                }
            }
            finally
            {
                rs.Dispose();
            }
            return headers;
        }

        /// <summary>
        /// Brings what cost accounting posted for the lines of the source entry (those lineFilter
        /// takes) to the split of each line by its current rule (split) or to nothing: the entry
        /// posted holds, per line and account, the difference.
        /// </summary>
        void Sync(Header header, Func<int, bool> lineFilter, bool split)
        {
            SetDistributionRuleColumnName(BoObjectTypes.oJournalEntries);
            var posted = new List<JournalLine>();
            foreach (int caTransId in PostedTransIds(header.TransId))
                posted.AddRange(ReadLines(caTransId, null));

            var entry = new List<JournalLine>();
            foreach (var line in ReadLines(header.TransId, DistributionRuleColumnName))
            {
                if (!lineFilter(line.LineId))
                    continue;
                var target = new List<JournalLine>();
                if (split)
                    Split(target, line);
                foreach (var account in posted.Where(p => p.LineNumRef == line.LineId).GroupBy(p => p.Account))
                    target.Add(new JournalLine { Account = account.Key, Amount = -account.Sum(p => p.Amount), LineNumRef = line.LineId });
                foreach (var account in target.GroupBy(t => t.Account))
                {
                    double amount = Math.Round(account.Sum(t => t.Amount), 2);
                    if (amount != 0)
                        entry.Add(new JournalLine { Account = account.Key, Amount = amount, LineNumRef = line.LineId });
                }
            }
            if (entry.Count > 0)
                Post(entry, header);
        }

        /// <summary>
        /// Adds the shares of a source line, by the centres of its rule: each centre's account
        /// takes its percent of the line's amount, the centre's contra account the opposite. The
        /// last centre takes what rounding leaves.
        /// </summary>
        void Split(List<JournalLine> entry, JournalLine line)
        {
            if (string.IsNullOrEmpty(line.Rule) || line.Amount == 0)
                return;
            var centres = GetCostCentres(line.Rule);
            double left = line.Amount;
            for (int i = 0; i < centres.Count; i++)
            {
                var centre = centres[i];
                double share = i == centres.Count - 1 ? left : Math.Round(line.Amount * centre.Percent / 100, 2);
                left -= share;
                entry.Add(new JournalLine { Account = centre.AcctCode, Amount = share, LineNumRef = line.LineId });
                entry.Add(new JournalLine { Account = centre.ContrAcct, Amount = -share, LineNumRef = line.LineId });
            }
        }

        List<CostCentres> GetCostCentres(string rule)
        {
            var centres = new List<CostCentres>();
            double total = QueryManager.ExecuteSimpleQuery<double>(token, "OOCR", "OcrTotal", "OcrCode", rule);
            var rules = new QueryManager();
            rules.SimpleTableName = "OCR1";
            rules.SetSimpleResultFields(new string[] { "PrcCode", "PrcAmount" });
            rules.SetSimpleWhereFields(new string[] { "OcrCode" });
            var rs = rules.ExecuteSimpleParameters(token, rule);
            try
            {
                rs.MoveFirst();
                while (!rs.EoF)
                {
                    centres.Add(new CostCentres
                    {
                        PrcCode = Convert.ToString(rs.Fields.Item("PrcCode").Value).Trim(),
                        PrcValue = Convert.ToDouble(rs.Fields.Item("PrcAmount").Value),
                        Total = total
                    });
                    rs.MoveNext();
                }
            }
            finally
            {
                rs.Dispose();
            }

            if (centres.Count == 0)
                throw new CostAccountingException(string.Format("Distribution rule {0} has no cost centres", rule));
            foreach (var centre in centres)
            {
                if (centre.Total == 0)
                    throw new CostAccountingException(string.Format("Distribution rule {0} has no total", rule));
                centre.Percent = centre.PrcValue * 100 / centre.Total;
                centre.AcctCode = QueryManager.ExecuteSimpleQuery<string>(token, "OPRC", CentreAccountField, "PrcCode", centre.PrcCode);
                centre.ContrAcct = QueryManager.ExecuteSimpleQuery<string>(token, "OPRC", CentreContraAccountField, "PrcCode", centre.PrcCode);
                if (string.IsNullOrWhiteSpace(centre.AcctCode) || string.IsNullOrWhiteSpace(centre.ContrAcct))
                    throw new CostAccountingException(string.Format("Cost centre {0} has no account or contra account", centre.PrcCode));
            }
            if (Math.Abs(centres.Sum(c => c.Percent) - 100) > 0.0001)
                throw new CostAccountingException(string.Format("The cost centres of distribution rule {0} do not add up to 100 percent", rule));
            return centres;
        }

        /// <summary>
        /// The entries cost accounting posted (U_IsCA = Y) for the source entry transId.
        /// </summary>
        List<int> PostedTransIds(int transId)
        {
            var ids = new List<int>();
            var query = new QueryManager();
            query.SimpleTableName = "OJDT";
            query.SetSimpleResultFields(new string[] { "TransId" });
            query.SetSimpleWhereFields(new string[] { Constants.JournalEntries.UserFields.Header.BaseJEReference, Constants.JournalEntries.UserFields.Header.IsCreatedInCostAccounting });
            var rs = query.ExecuteSimpleParameters(token, transId.ToString(CultureInfo.InvariantCulture), Yes);
            try
            {
                rs.MoveFirst();
                while (!rs.EoF)
                {
                    ids.Add(Convert.ToInt32(rs.Fields.Item("TransId").Value));
                    rs.MoveNext();
                }
            }
            finally
            {
                rs.Dispose();
            }
            return ids;
        }

        /// <summary>
        /// The lines of journal entry transId; with ruleColumn, the line's rule in that column.
        /// </summary>
        List<JournalLine> ReadLines(int transId, string ruleColumn)
        {
            var lines = new List<JournalLine>();
            var fields = new List<string> { "Line_ID", "Account", "Debit", "Credit", Constants.JournalEntries.UserFields.Lines.BaseLineNumReference };
            if (!string.IsNullOrEmpty(ruleColumn))
                fields.Add(ruleColumn);
            var query = new QueryManager();
            query.SimpleTableName = "JDT1";
            query.SetSimpleResultFields(fields.ToArray());
            query.SetSimpleWhereFields(new string[] { "TransId" });
            var rs = query.ExecuteSimpleParameters(token, transId);
            try
            {
                rs.MoveFirst();
                while (!rs.EoF)
                {
                    var lineNumRef = rs.Fields.Item(Constants.JournalEntries.UserFields.Lines.BaseLineNumReference).Value;
                    lines.Add(new JournalLine
                    {
                        LineId = Convert.ToInt32(rs.Fields.Item("Line_ID").Value),
                        Account = Convert.ToString(rs.Fields.Item("Account").Value).Trim(),
                        Amount = Convert.ToDouble(rs.Fields.Item("Debit").Value) - Convert.ToDouble(rs.Fields.Item("Credit").Value),
                        LineNumRef = lineNumRef == null || lineNumRef is DBNull ? -1 : Convert.ToInt32(lineNumRef),
                        Rule = string.IsNullOrEmpty(ruleColumn) ? null : Convert.ToString(rs.Fields.Item(ruleColumn).Value).Trim()
                    });
                    rs.MoveNext();
                }
            }
            finally
            {
                rs.Dispose();
            }
            return lines;
        }

        /// <summary>
        /// Adds the entry through the DI API, marked as created by cost accounting and linked to
        /// its source.
        /// </summary>
        void Post(List<JournalLine> lines, Header header)
        {
            Company company = ConnectionHolder.GetCompany(token);
            JournalEntries entry = (JournalEntries)company.GetBusinessObject(BoObjectTypes.oJournalEntries);
            if (header.RefDate.HasValue)
                entry.ReferenceDate = header.RefDate.Value;
            entry.UserFields.Fields.Item(Constants.JournalEntries.UserFields.Header.TransactionType).Value = header.TransType;
            entry.UserFields.Fields.Item(Constants.JournalEntries.UserFields.Header.BaseReference).Value = header.BaseRef;
            entry.UserFields.Fields.Item(Constants.JournalEntries.UserFields.Header.BaseJEReference).Value = header.TransId.ToString(CultureInfo.InvariantCulture);
            entry.UserFields.Fields.Item(Constants.JournalEntries.UserFields.Header.IsCreatedInCostAccounting).Value = Yes;
            for (int i = 0; i < lines.Count; i++)
            {
                if (i > 0)
                    entry.Lines.Add();
                entry.Lines.AccountCode = lines[i].Account;
                entry.Lines.Debit = lines[i].Amount > 0 ? lines[i].Amount : 0;
                entry.Lines.Credit = lines[i].Amount < 0 ? -lines[i].Amount : 0;
                entry.Lines.UserFields.Fields.Item(Constants.JournalEntries.UserFields.Lines.BaseLineNumReference).Value = lines[i].LineNumRef;
            }
            if (entry.Add() != 0)
                throw new CostAccountingException(company.GetLastErrorDescription());
        }

        /// <summary>
        /// A call from the client shows a failure on the status bar, the document being saved
        /// already; a DI API call gets the exception.
        /// </summary>
        void Run(Action action)
        {
            try
            {
                action();
            }
            catch (CostAccountingException e) when (callType == CallTypes.UIAPI)
            {
                ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        class Header
        {
            public string TransType;
            public int BaseRef;
            public int TransId;
            public DateTime? RefDate;
        }

        class JournalLine
        {
            public int LineId;
            public string Account;
            public double Amount;
            public int LineNumRef;
            public string Rule;
        }
    }
}
