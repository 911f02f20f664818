/*
 * Reads the user-defined field definitions of table @DORBEFEN_ORCM through a system query and
 * exposes them to a SAP Business One UI data table. GetUserDataFields builds the field list,
 * leaving out a fixed set of names. SetUserDataFields adds one column per field to destination,
 * and GetUserDataFieldsXml renders the same columns as XML fragments. GetFieldType maps each
 * field's type and subtype to a BoFieldsType for both outputs. Each public call runs the query
 * anew.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Queries.SystemQueries;
using CylaLia.ProcessForce.Database.Tools.Comparsion;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    partial class OrderRecommendationDataTransferer
    {
        /// <summary>
        /// Target table for SetUserDataFields, which dereferences it without a check, so it must
        /// already refer to a DataTable before that method is called.
        /// </summary>
        SAPbouiCOM.DataTable destination;

        public List<UserDataField> SetUserDataFields()
        {
            var fields = GetUserDataFields();
            foreach (var field in fields)
            {
                // Column ids get the U_ prefix, so a field named Batch becomes column U_Batch, and
                // the field's size is used as the column length.
                destination.Columns.Add(string.Format("U_{0}", field.Name), this.GetFieldType(field), field.Size);
            }

            return fields;
        }

        public string GetUserDataFieldsXml()
        {
            var ret = new StringBuilder();
            foreach (var field in GetUserDataFields())
            {
                // Type is written as the integer value of the BoFieldsType. The result is a series
                // of Column elements with no enclosing element, and it is an empty string when no
                // fields are found.
                ret.Append(string.Format("<Column Uid=\"U_{0}\" Type=\"{1}\" MaxLength=\"{2}\"/>", field.Name, (int)GetFieldType(field), field.Size));
            }
            return ret.ToString();
        }

        private BoFieldsType GetFieldType(UserDataField field)
        {
            // Alphanumeric maps to ft_Text only for the image subtype. Float is mapped by its
            // subtype. A Float with any other subtype, and any type not tested here, falls through
            // to ft_NotDefined.
            if (field.Type.Equals(FieldType.Alphanumeric))
            {
                if (field.SubType.Equals(FieldSubType.Image))
                {
                    return BoFieldsType.ft_Text;
                }
                else
                {
                    return BoFieldsType.ft_AlphaNumeric;
                }

            }
            else if (field.Type.Equals(FieldType.Memo))
            {
                return BoFieldsType.ft_Text;
            }
            else if (field.Type.Equals(FieldType.Numeric))
            {
                return BoFieldsType.ft_Integer;
            }
            else if (field.Type.Equals(FieldType.Date))
            {
                return BoFieldsType.ft_Date;
            }
            else if (field.Type.Equals(FieldType.Float))
            {
                if (field.SubType.Equals(FieldSubType.Rate)) return BoFieldsType.ft_Rate;
                if (field.SubType.Equals(FieldSubType.Sum)) return BoFieldsType.ft_Sum;
                if (field.SubType.Equals(FieldSubType.Price)) return BoFieldsType.ft_Price;
                if (field.SubType.Equals(FieldSubType.Quantity)) return BoFieldsType.ft_Quantity;
                if (field.SubType.Equals(FieldSubType.Percentage)) return BoFieldsType.ft_Percent;
                if (field.SubType.Equals(FieldSubType.Measurement)) return BoFieldsType.ft_Measure;

            }
            return BoFieldsType.ft_NotDefined;
        }

        internal List<UserDataField> GetUserDataFields()
        {
            // Fields with these names are never returned, even when they exist on the table.
            var UserDataFieldsToIgnore = new List<string>() { "PFVersion", "PFDBVersion", "OrdRcmDocNo", "CardCode" };
            var ret = new List<UserDataField>(1);
            var queryManager = new BaseSystemQueries();

            // Rows whose Table column differs from "@DORBEFEN_ORCM" are skipped, so only fields of
            // this table are returned even if the query yields others.
            using (var recordSet = queryManager.GetUserDataFieldsToCompare("", "@DORBEFEN_ORCM", ""))
            {
                var count = recordSet.RecordCount;
                // With no rows, an empty list is returned without reading any fields.
                if (count == 0)
                    return ret;
                for (int i = 0; i < count; i++)
                {
                    var table = recordSet.Fields.Item("Table").Value;
                    if (table == "@DORBEFEN_ORCM")
                    {
                        var Name = recordSet.Fields.Item("Name").Value;
                        if (!UserDataFieldsToIgnore.Contains(Name))
                        {
                            var Description = recordSet.Fields.Item("Description").Value;
                            var Type = recordSet.Fields.Item("Type").Value;
                            var SubType = recordSet.Fields.Item("SubType").Value;
                            var Size = recordSet.Fields.Item("Size").Value;
                            var DefaultValue = recordSet.Fields.Item("DefaultValue").Value;
                            var IsMandatory = recordSet.Fields.Item("IsMandatory").Value;
                            ret.Add(new UserDataField(Name, Description, Type, SubType, Size, DefaultValue, IsMandatory));
                        }
                    }
                    // The cursor advances on every row, whether it was skipped or kept, so the
                    // loop reads each of the count rows exactly once.
                    recordSet.MoveNext();
                }
            }
            return ret;
        }

    }
}
