/*
 * Reads company administration settings from the OADM table and turns them into values the UI
 * needs: a multiple-branches flag, an auto-resize flag, the date separator and a .NET date format
 * string. Each reader builds its own one-field QueryManager query, disposes the recordset
 * afterwards and falls back to a default when no row comes back. GetDateFormat reads its own field
 * and then calls GetDateSeparator, so one format lookup costs two queries. Both ConvertToDate
 * overloads repeat those lookups on every call and then parse with DateTime.ParseExact. The
 * overload that takes removeSeparator sends the day-fullmonth-year format to the SAP Business One
 * bridge object instead.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using System;
using PostSharp.Patterns.Diagnostics;
using BaseDbConnection = CylaLia.Core.Connection.ConnectionHolder;
namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    /// <summary>
    /// PostSharp's Log aspect is applied to this class, so its methods are wrapped with logging.
    /// </summary>
    [Log(AttributeExclude = false)]
    class AdministrationTools
    {
        /// <summary>
        /// Returns true only when a row exists and MltpBrnchs equals "Y"; no row gives false, and
        /// query errors are not caught here.
        /// </summary>
        public static bool IsMultipleBusinessPlaceEnabled()
        {
            var queryManager = new QueryManager
            {
                SimpleTableName = "OADM",
            };
            queryManager.SetSimpleResultFields(new[] { "MltpBrnchs" });
            using (var rOADM = queryManager.ExecuteSimpleParameters(""))
            {
                if (rOADM.RecordCount == 0)
                    return false;
                else return rOADM.Fields.Item("MltpBrnchs").Value == "Y";
            }
        }
        /// <summary>
        /// Returns true or false by the same rule as IsMultipleBusinessPlaceEnabled, but any
        /// exception becomes null, which lets a caller tell a failed read apart from a plain false.
        /// </summary>
        public static bool? IsAutoResizeUserFormsEnabled()
        {
            var queryManager = new QueryManager
            {
                SimpleTableName = "OADM",
            };
            queryManager.SetSimpleResultFields(new[] { "EnAutoRsz" });
            try
            {
                using (var rOADM = queryManager.ExecuteSimpleParameters(""))
                {
                    if (rOADM.RecordCount == 0)
                        return false;
                    else return rOADM.Fields.Item("EnAutoRsz").Value == "Y";
                }
            }
            catch
            {
                return null;
            }
        }

        /// <returns>one char of date separator</returns>
        public static string GetDateSeparator()
        {
            string dateSeparator;

            try
            {
                var queryManager = new QueryManager
                {
                    SimpleTableName = "OADM",
                };
                queryManager.SetSimpleResultFields(new[] { "DateSep" });
                using (var rOADM = queryManager.ExecuteSimpleParameters(""))
                {

                    // Falls back to a single space when there is no row or the field is null or
                    // empty. A non-empty value is returned as stored and is not checked to be one
                    // character.
                    if (rOADM.RecordCount == 0)
                        dateSeparator = " ";
                    else
                        dateSeparator = string.IsNullOrEmpty(rOADM.Fields.Item("DateSep").Value) ? " " : rOADM.Fields.Item("DateSep").Value;
                }
            }
            catch (Exception ex)
            {
                // The error is registered before the space fallback, so a failed query never
                // reaches the caller.
                ExceptionHandler.RegisterError(ex.Message, exception: ex);
                dateSeparator = " ";

            }


            return dateSeparator;
        }
        /// <returns>date format string</returns>
        public static string GetDateFormat()
        {
            string dateFormat;

            try
            {
                string _dateFormat;

                var queryManager = new QueryManager
                {
                    SimpleTableName = "OADM",
                };
                queryManager.SetSimpleResultFields(new[] { "DateFormat" });
                using (var rOADM = queryManager.ExecuteSimpleParameters(""))
                {

                    // With no row this returns "dd MM yy" straight away and skips the separator
                    // query.
                    if (rOADM.RecordCount == 0)
                        return dateFormat = string.Format("{0}{1}{2}{1}{3}", "dd", " ", "MM", "yy");
                    else
                        _dateFormat = rOADM.Fields.Item("DateFormat").Value;

                    // Second query: the separator is fetched separately and placed between all
                    // three date parts.
                    string dateSeparator = AdministrationTools.GetDateSeparator();

                    // Maps the stored code to a pattern. For example, code "1" with separator "."
                    // gives "dd.MM.yyyy", and code "4" with "-" gives "yyyy-MM-dd". Null or
                    // unknown codes fall to the default "dd{sep}MM{sep}yy".
                    switch (_dateFormat)
                    {
                        case "0":
                            dateFormat = string.Format("{0}{1}{2}{1}{3}", "dd", dateSeparator, "MM", "yy");
                            break;
                        case "1":
                            dateFormat = string.Format("{0}{1}{2}{1}{3}", "dd", dateSeparator, "MM", "yyyy");
                            break;
                        case "2":
                            dateFormat = string.Format("{0}{1}{2}{1}{3}", "MM", dateSeparator, "dd", "yy");
                            break;
                        case "3":
                            dateFormat = string.Format("{0}{1}{2}{1}{3}", "MM", dateSeparator, "dd", "yyyy");
                            break;
                        case "4":
                            dateFormat = string.Format("{0}{1}{2}{1}{3}", "yyyy", dateSeparator, "MM", "dd");
                            break;
                        case "5":
                            dateFormat = string.Format("{0}{1}{2}{1}{3}", "dd", dateSeparator, "MMMM", "yyyy");
                            break;
                        case "6":
                            dateFormat = string.Format("{0}{1}{2}{1}{3}", "yy", dateSeparator, "MM", "dd");
                            break;
                        default:
                            dateFormat = string.Format("{0}{1}{2}{1}{3}", "dd", dateSeparator, "MM", "yy");
                            break;


                    }
                    return dateFormat;
                }
            }
            catch (Exception ex)
            {

                ExceptionHandler.RegisterError(ex.Message, exception: ex);
                // Same fallback as the no-row case, with a space separator regardless of the
                // database.
                dateFormat = string.Format("{0}{1}{2}{1}{3}", "dd", " ", "MM", "yy");
                return dateFormat;
            }
        }
        /// <param name="date">string conting date in valid date format</param>
        public static DateTime ConvertToDate(string date)
        {
            try
            {
                // A null or empty date yields DateTime.MinValue instead of an exception.
                if (String.IsNullOrEmpty(date))
                    return DateTime.MinValue;
                var dateFormat = GetDateFormat();
                DateTime result;
                try
                {
                    // The null provider means the current culture, so "MMMM" names follow the
                    // thread culture, not the database. A slash separator is escaped so it is
                    // matched literally.
                    result = DateTime.ParseExact(date, dateFormat.Replace("/", "\\/"), null);
                }
                catch (Exception ex)
                {
                    // Parse failures are wrapped in a generic exception that keeps the original as
                    // its inner exception; the outer catch rethrows with its stack intact.
                    throw new Exception("Date conversion failure.", ex);
                }
                return result;

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public static DateTime ConvertToDate(string date, bool removeSeparator)
        {
            try
            {
                if (String.IsNullOrEmpty(date))
                    return DateTime.MinValue;



                string dateSeparator = GetDateSeparator();

                string dateFormat = AdministrationTools.GetDateFormat();

                DateTime result;
                // Code "5" produces "dd{sep}MMMM{sep}yyyy", which matches this pattern when case
                // is ignored, so only that format goes to the bridge object; removeSeparator has
                // no effect on this path.
                if (dateFormat.Equals(string.Format("DD{0}MMMM{0}YYYY", dateSeparator), StringComparison.InvariantCultureIgnoreCase))//BOB handles it weirdly...
                {
                    try
                    {
                        result = GetDateFromSBObob(date);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Date conversion failure.", ex);
                    }
                }
                else
                {
                    if (removeSeparator)
                    {
                        // Both the format and the input lose every separator, so "dd.MM.yy"
                        // becomes "ddMMyy" and the input must then be plain digits in that order.
                        // With the space fallback, spaces are removed as well.
                        dateFormat = dateFormat.Replace(dateSeparator, "");
                        date = date.Replace(dateSeparator, "");
                    }




                    try
                    {
                        // Unlike the single-argument overload, slashes are not escaped here, and
                        // the null provider means the current culture is used.
                        result = DateTime.ParseExact(date, dateFormat, null);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Date conversion failure.", ex);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Asks the company's bridge object to convert the string and reads the first field of the
        /// returned recordset as a DateTime.
        /// </summary>
        private static DateTime GetDateFromSBObob(string date)
        {
            SAPbobsCOM.SBObob BOB = BaseDbConnection.GetCompany().GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoBridge);

            SAPbobsCOM.Recordset BOBrs = null;
            try
            {
                BOBrs = BOB.Format_StringToDate(date);
                return (DateTime)BOBrs.Fields.Item(0).Value;
            }
            finally
            {
                // Runs on both success and failure; if Format_StringToDate threw, the recordset
                // variable is still null when it is passed.
                Memory.ReleaseComObject(BOBrs, BOB);
            }
        }
    }
}
