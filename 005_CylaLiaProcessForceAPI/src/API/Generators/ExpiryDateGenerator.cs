using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Generators
{
    /// <summary>
    /// Expiry dates from an expiry date evaluation template (DORBEFEN_OEET.U_Template): the
    /// template is a database expression giving a date, in which the placeholders its screen
    /// inserts stand for the batch's values: %ItemCode% the item, %Class% the item's
    /// classification, %MORDN% the manufacturing order's number and %PORDN% the pick receipt's
    /// number. Each placeholder is replaced by its value (quotes doubled) and the expression is
    /// evaluated by the database; its errors reach the caller.
    /// </summary>
    public static class ExpiryDateGenerator
    {
        public static DateTime GenerateFromTemplate(string token, string template, string itemCode, string itemClass, string morDocNum, string porDocNum)
        {
            string expression = (template ?? string.Empty)
                .Replace("%ItemCode%", Escape(itemCode))
                .Replace("%Class%", Escape(itemClass))
                .Replace("%MORDN%", Escape(morDocNum))
                .Replace("%PORDN%", Escape(porDocNum));
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT " + expression + " FROM DUMMY");
                return Convert.ToDateTime(rs.Fields.Item(0).Value);
            }
        }

        private static string Escape(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
