/*
 * Works out color flags for batch rows in a pick-order grid, reads two Y/N switches from the
 * @DORBEFEN_CONFIG table, and swaps batch status codes in an XML result for their descriptions.
 * ObtainColors gets the issue type and mode through ref parameters and reads them from the row
 * only while type is empty, so a caller can keep them across rows. A gray row ends the check. Red
 * means expired when expiry is respected. Green depends on the WCoDate and WExDate dates.
 * ConvertStatusCode sends each Row element through ConvertStatusCodeWorker, which looks up the
 * text in GetStatusDescription.
 */
using PostSharp.Patterns.Diagnostics;
using System;
using System.Xml.Linq;
namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickOrderHelper
    {
        private static void ObtainColors(SAPbouiCOM.DataTable datatable, int rowNr, bool respectExpirationDate, DateTime companyDate, ref string type, ref string mode, out bool isGray, out bool isRed, out bool isGreen)
        {
            isGray = isRed = isGreen = false;
            // An empty type means nothing is cached yet, so both values come from this row.
            if (type == string.Empty)
            {
                type = datatable.GetValue("U_ManIssType", rowNr);
                mode = datatable.GetValue("U_ManIssVis", rowNr);
            }

            // Graying applies only in mode "D" for a type other than "N"; for example, type "B"
            // with status "2" is gray, while type "L" with status "1" is not.
            if (mode == "D" && type != "N")
            {
                var status = datatable.GetValue("Status", rowNr).ToString();
                switch (type)
                {
                    case "B":
                        {
                            if ((bool)(status == "1" || status == "2"))
                                isGray = true;
                        }
                        break;
                    case "L":
                        {
                            if ((bool)(status == "2"))
                                isGray = true;
                        }
                        break;
                    case "A":
                        {
                            if ((bool)(status == "1"))
                                isGray = true;
                        }
                        break;
                    default:
                        isGray = false;
                        break;
                }
            };

            // Gray rows skip the date checks, so red and green both stay false.
            if (isGray)
                return;

            // When expiry is not respected, expDate is null and the row cannot turn red. A
            // non-null value that is not a DateTime becomes DateTime.MinValue, which is on or
            // before any company date.
            object expDate = respectExpirationDate ? datatable.GetValue("ExpDate", rowNr) : null;
            DateTime expirationDate = expDate is DateTime ? (DateTime)expDate : DateTime.MinValue;

            if (expDate != null && expirationDate <= companyDate)
            {
                isRed = true;
            }
            else
            {
                object _a = datatable.GetValue("WCoDate", rowNr);
                object _a1 = datatable.GetValue("WExDate", rowNr);
                DateTime coDate = _a is DateTime ? (DateTime)_a : DateTime.MinValue;
                DateTime exDate = _a1 is DateTime ? (DateTime)_a1 : DateTime.MinValue;

                // A missing WCoDate becomes MinValue and is ignored. A WCoDate one day after
                // companyDate leaves the row not green.
                if (coDate != DateTime.MinValue && coDate > companyDate)
                {
                    isGreen = false; return;
                }
                // A missing WExDate is MinValue, which is never later than companyDate, so it does
                // not block green.
                if (exDate > companyDate)
                {
                    isGreen = false; return;
                }
                else
                {
                    isGreen = true;
                }
            }
        }

        private static bool RespectExpirationDate()
        {
            string respectExpirationDate = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_Expiry");
            // The comparison ignores case, so "y" also counts as yes.
            return respectExpirationDate.Equals("Y", StringComparison.OrdinalIgnoreCase);
        }

        private static bool NoColorBatches()
        {
            var obj = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_NoColorBatches");
            return obj.Equals("Y", StringComparison.OrdinalIgnoreCase);
        }

        private static string ConvertStatusCode(string xmlResult)
        {
            var xresult = XDocument.Parse(xmlResult);
            var xRoot = xresult.Root;
            var rows = xRoot.Descendants("Row");
            foreach (var row in rows)
            {
                ConvertStatusCodeWorker(row);
            }
            (((xRoot.FirstNode as XContainer).LastNode as XElement).LastAttribute).Value = "254";
            return xRoot.ToString();
        }

        private static void ConvertStatusCodeWorker(XElement row)
        {
            // The status code sits in the second node inside the last child of the row's first
            // child.
            var cell = ((row.FirstNode as XContainer).LastNode as XContainer).FirstNode.NextNode as XElement;
            var currentXMLresult = cell.Value;
            (((row.FirstNode as XContainer).LastNode as XContainer).FirstNode.NextNode as XElement).Value = GetStatusDescription(currentXMLresult);
        }

        private static string GetStatusDescription(string statusCode)
        {
            SAPbobsCOM.SBObob obBridge = (CylaLia.Core.Connection.ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoBridge) as SAPbobsCOM.SBObob);
            // The valid values are fetched again on every call. The first Description whose Value
            // matches is returned, or an empty string if none matches.
            SAPbobsCOM.Recordset statuses = obBridge.GetFieldValidValues("OBTN", "Status");

            while (!statuses.EoF)
            {
                var value = statuses.Fields.Item("Value").Value;
                if ((value == statusCode))
                {
                    var result = statuses.Fields.Item("Description").Value;
                    return (result);
                }
                statuses.MoveNext();
            }
            return string.Empty;
        }

        [Log]
        public static int GetLineNumForSelectedPickLine(SAPbouiCOM.Form frm, int selectedRow)
        {
            var table = frm.DataSources.DataTables.Item("dtPickItms");
            // Reads the LineNum column of the selected row in the dtPickItms data table.
            return table.GetValue("LineNum", selectedRow);
        }
    }
}
