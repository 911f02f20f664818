/*
 * Sets the U_Locked flag on the item, coproduct and scrap lines of manufacturing orders where it
 * is still null, on SQL Server databases only. Run first reads every pending line with one union
 * query and groups the Y/N results in DocumentsRepresentation by order, line type tag and line
 * number. It then passes each order to UpdateDocument, which loads the order through the
 * DORBEFEN_ManufacOrd general service, writes the flags into its XML and updates it. The loop
 * walks the map that GetDocumentsInformation fills, so that call must come first. A progress bar,
 * when one is given, shows which order out of how many is being updated.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.647)]
    public class UpdateLockedFieldOnMOR_Items_Scrpas_Coproducts : SetupCustomAction
    {
        /// <summary>
        /// Each branch yields DocEntry, line number, a Y/N lock flag and a type tag (IT, CP or SC)
        /// for lines whose U_Locked is still null. A line locks when it has an actual quantity, or
        /// when it is manual issue and a base line of type 999000001 of the same order, tag and line
        /// number exists.
        /// </summary>
        const string query = @"select t1.DocEntry,t1.U_LineNum,CASE  When (t1.U_ActualQty+t1.U_ResidualQty) >0 then 'Y'  when t1.U_IssueType='M' and 
exists (select * from [@DORBEFEN_Por1] t0 where t0.U_BaseType='999000001' and t0.U_BaseEntry= t1.DocEntry and t0.U_BaseRef='IT' and t0.U_BaseLineNo= t1.U_LineNum)
then 'Y' 

else 'N' end [Lock] , 'IT' [IT]
 from [@DORBEFEN_MOR3] t1  where t1.U_Locked is null
 --order by t1.DocEntry,t1.LineId
union
select t1.DocEntry,t1.U_LineNum,CASE  When (t1.U_ActualQty) >0 then 'Y'  when t1.U_IssueType='M' and 
exists (select * from [@DORBEFEN_Pre1] t0 where t0.U_BaseType='999000001' and t0.U_BaseEntry= t1.DocEntry and t0.U_BaseRef='CP' and t0.U_BaseLineNo= t1.U_LineNum)
then 'Y'  
else 'N' end [Lock] , 'CP' [IT]
 from [@DORBEFEN_MOR1] t1  where t1.U_Locked is null
 union
select t1.DocEntry,t1.U_LineNum,CASE  When (t1.U_ActualQty) >0 then 'Y'  when t1.U_IssueType='M' and 
exists (select * from [@DORBEFEN_Pre1] t0 where t0.U_BaseType='999000001' and t0.U_BaseEntry= t1.DocEntry and t0.U_BaseRef='SC' and t0.U_BaseLineNo= t1.U_LineNum)
then 'Y'  
else 'N' end [Lock] , 'SC' [IT]
 from [@DORBEFEN_MOR4] t1  where t1.U_Locked is null
 
 order by DocEntry,IT,U_LineNum";
        /// <summary>
        /// Holds pending lock flags keyed by DocEntry, then by type tag IT, CP or SC, then by line
        /// number, with true where the query returned Y. GetDocumentsInformation fills it and Run
        /// walks it one order at a time.
        /// </summary>
        Dictionary<int, Dictionary<string, Dictionary<int, bool>>> DocumentsRepresentation = new Dictionary<int, Dictionary<string, Dictionary<int, bool>>>();

        /// <summary>
        /// Run sets this to the caller's progress bar or to null, and both the loop and the finally
        /// block test it before use.
        /// </summary>
        private ProgressBarManager pbar;

        /// <summary>
        /// Creates the inner dictionaries on the first use of a DocEntry or type tag. For the rows
        /// (10,1,IT,Y), (10,2,IT,N) and (10,1,CP,N), order 10 maps IT to {1 true, 2 false} and CP
        /// to {1 false}. A second row with the same DocEntry, tag and line number makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        private void Add(int docentry, int linenum, string itemType, string locked)
        {
            if (!this.DocumentsRepresentation.ContainsKey(docentry))
            {
                var first = new Dictionary<string, Dictionary<int, bool>>();
                var second = new Dictionary<int, bool>();
                // Any lock value other than exactly Y is stored as false.
                second.Add(linenum, locked == "Y");
                first.Add(itemType, second);
                this.DocumentsRepresentation.Add(docentry, first);
            }
            else
            {
                var first = DocumentsRepresentation[docentry];
                if (first.ContainsKey(itemType))
                    first[itemType].Add(linenum, locked == "Y");
                else
                {
                    var second = new Dictionary<int, bool>();
                    second.Add(linenum, locked == "Y");
                    first.Add(itemType, second);
                }
            }
        }

        private void GetDocumentsInformation()
        {
            // The map is replaced on each call, so only rows from the latest query remain.
            this.DocumentsRepresentation = new Dictionary<int, Dictionary<string, Dictionary<int, bool>>>();
            Recordset rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                rs.DoQuery(query);
                // Walks the rows by count and advances with MoveNext after each one. The lock flag
                // is column 2 and the type tag is column 3, which is why the reads are not in
                // column order.
                for (var i = 0; i < rs.RecordCount; i++)
                {
                    int docEntry = rs.Fields.Item(0).Value; //DocEntry
                    int lineNum = rs.Fields.Item(1).Value; //LineNum
                    string itemType = rs.Fields.Item(3).Value; //Item Type
                    string locked = rs.Fields.Item(2).Value; //Locked
                    Add(docEntry, lineNum, itemType, locked);
                    rs.MoveNext();
                }
            }
            finally
            {
                rs.ReleaseComObject();
            }
        }

        public override Result Run(ProgressBarManager progressBar = null)
        {
            // Only SQL Server databases are processed, since the query uses bracketed SQL Server
            // names. On HANA an empty Result comes back and nothing is changed.
            if (ConnectionHolder.DbType == DatabaseType.HANA)
                return new Result();
            CompanyService cs = ConnectionHolder.Company.GetCompanyService();
            // This is the general service of the manufacturing order object, which UpdateDocument
            // uses to load and save each order. It is released together with the company service
            // in the finally block.
            GeneralService gs = cs.GetGeneralService("DORBEFEN_ManufacOrd");
            try
            {
                if (progressBar != null)
                {
                    var p = progressBar.Posision;
                    this.pbar = progressBar;
                    this.pbar.SetText(Translation.GetTranslatedMessage("CT_UpdateMOR_LOCKED_GettReqInfos"));
                    // Moves the bar back one step from its current position before the read
                    // starts.
                    this.pbar.SetValue(p - 1);
                }
                else
                {
                    this.pbar = null;
                }
                GetDocumentsInformation();
                int i = 1;
                // The counter i and the map size feed the i-of-lenght message. Because i starts at
                // 1, the first order shows as 1 of the total.
                int lenght = this.DocumentsRepresentation.Count;
                foreach (var representation in this.DocumentsRepresentation)
                {
                    if (this.pbar != null)
                    {
                        this.pbar.SetText(Translation.GetTranslatedMessage("CT_UpdateMOR_LOCKED_UpdateigOneOF", i, lenght));
                    }
                    // UpdateDocument catches and registers its own errors, so a failing order does
                    // not stop the remaining ones and Run still returns an empty Result.
                    UpdateDocument(representation, ref gs);
                    i++;
                }
            }
            finally
            {
                cs.ReleaseComObject();
                gs.ReleaseComObject();
                if (this.pbar != null)
                {
                    // Closes the bar's text field only when Run was given a bar.
                    this.pbar.CloseDisplayTextField();
                }
            }
            return new Result();
        }

        /// <summary>
        /// Loads the whole manufacturing order, sets U_Locked on the item, coproduct and scrap lines
        /// the query returned through its XML, and saves the document once.
        /// </summary>
        private void UpdateDocument(KeyValuePair<int, Dictionary<string, Dictionary<int, bool>>> representation, ref GeneralService srv)
        {
            GeneralDataParams dataParams = null;
            GeneralData data = null;
            try
            {
                dataParams = srv.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams) as GeneralDataParams;
                dataParams.SetProperty("DocEntry", representation.Key);
                data = srv.GetByParams(dataParams);
                // The order is edited as XML. Every element whose local name is DORBEFEN_MOR3,
                // DORBEFEN_MOR1 or DORBEFEN_MOR4 is one line of that table, with U_LineNum and
                // U_Locked as its descendants.
                var document = XDocument.Parse(data.ToXMLString());
                var mor3Docs = document.Descendants().Where(p => p.Name.LocalName == "DORBEFEN_MOR3");
                // A document with no pending lines of this type keeps its lines' values.
                Dictionary<int, bool> mor3 = representation.Value.ContainsKey("IT") ? representation.Value["IT"] : new Dictionary<int, bool>();
                foreach (var mor3Doc in mor3Docs)
                {
                    // First throws when a line has no U_LineNum or U_Locked element. The catch
                    // below then registers the error, and Update is not reached for this order.
                    int lineNum = Convert.ToInt32(mor3Doc.Descendants().First(p => p.Name.LocalName == "U_LineNum").Value);
                    var lockedDoc = mor3Doc.Descendants().First(p => p.Name.LocalName == "U_Locked");
                    var val = lockedDoc.Value;
                    // Lines not returned by the query already hold a value, which they keep.
                    if (mor3.ContainsKey(lineNum))
                    {
                        val = mor3[lineNum] ? "Y" : "N";
                    }
                    // Attributes on U_Locked are removed before the value is set; both branches
                    // write the same value.
                    if (lockedDoc.HasAttributes)
                    {
                        lockedDoc.RemoveAttributes();
                        lockedDoc.Value = val;
                    }
                    else
                        lockedDoc.Value = val;
                }
                var mor1Docs = document.Descendants().Where(p => p.Name.LocalName == "DORBEFEN_MOR1");
                // Coproduct lines use the CP map, with the same keep-or-replace rule as the item
                // lines.
                Dictionary<int, bool> mor1 = representation.Value.ContainsKey("CP") ? representation.Value["CP"] : new Dictionary<int, bool>();
                foreach (var mor1Doc in mor1Docs)
                {
                    int lineNum = Convert.ToInt32(mor1Doc.Descendants().First(p => p.Name.LocalName == "U_LineNum").Value);
                    var lockedDoc = mor1Doc.Descendants().First(p => p.Name.LocalName == "U_Locked");
                    var val = lockedDoc.Value;
                    if (mor1.ContainsKey(lineNum))
                    {
                        val = mor1[lineNum] ? "Y" : "N";
                    }
                    if (lockedDoc.HasAttributes)
                    {
                        lockedDoc.RemoveAttributes();
                        lockedDoc.Value = val;
                    }
                    else
                        lockedDoc.Value = val;
                }

                var mor4Docs = document.Descendants().Where(p => p.Name.LocalName == "DORBEFEN_MOR4");
                // Scrap lines use the SC map in the same way.
                Dictionary<int, bool> mor4 = representation.Value.ContainsKey("SC") ? representation.Value["SC"] : new Dictionary<int, bool>();
                foreach (var mor4Doc in mor4Docs)
                {
                    int lineNum = Convert.ToInt32(mor4Doc.Descendants().First(p => p.Name.LocalName == "U_LineNum").Value);
                    var lockedDoc = mor4Doc.Descendants().First(p => p.Name.LocalName == "U_Locked");
                    var val = lockedDoc.Value;
                    if (mor4.ContainsKey(lineNum))
                    {
                        val = mor4[lineNum] ? "Y" : "N";
                    }
                    if (lockedDoc.HasAttributes)
                    {
                        lockedDoc.RemoveAttributes();
                        lockedDoc.Value = val;
                    }
                    else
                        lockedDoc.Value = val;
                }
                // The edited XML is written back into the GeneralData object that GetByParams
                // returned, and that object is what Update sends.
                data.FromXMLString(document.ToString());
                srv.Update(data);
            }
            catch (Exception ex)
            {
                // The message carries the DocEntry and the exception text, and the exception
                // object is passed along as well.
                ExceptionHandler.RegisterError(Translation.GetTranslatedMessage("CT_UpdateMOR_LOCKED_UpdateigError", representation.Key, ex.Message), exception: ex);
            }
            finally
            {
                dataParams.ReleaseComObject();
                data.ReleaseComObject();
            }
        }
    }
}
