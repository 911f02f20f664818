using System;
using System.Data;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// A UDO with computed fields: any field set (header or line) marks its formulas for
    /// recalculation; RecalcFormulasNew recomputes them through RecalcFormulas.
    /// </summary>
    public abstract partial class ExtendedUDO : UDOBean, IExtendedUDO
    {
        private bool recalcRequired;

        protected ExtendedUDO(string token) : base(token)
        {
        }

        protected override void FieldChanged()
        {
            recalcRequired = true;
        }

        public bool RecalcRequired()
        {
            return recalcRequired;
        }

        /// <summary>
        /// Whether a change of the field bound to a form item (its table as the form binds it, with
        /// or without '@', its alias and line) calls for recalculation: as any field set marks the
        /// formulas, a field of the object's header or lines does.
        /// </summary>
        public bool RecalcRequired(string tableName, string alias, int line)
        {
            string table = tableName.TrimStart('@');
            return table == TableName || Childs.ContainsKey(table);
        }

        public void RecalcFormulasNew()
        {
            RecalcFormulas();
            recalcRequired = false;
        }

        /// <summary>Recomputes the object's formula fields; an object without formulas has nothing to do.</summary>
        public virtual void RecalcFormulas()
        {
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>The result of one formula: its number, or the text of what made it no number.</summary>
    public class FormulaResult
    {
        public bool IsNumberValue { get; set; }
        public double NumberValue { get; set; }
        public string TextValue { get; set; }
    }

    public abstract partial class ExtendedUDO
    {
        /// <summary>
        /// Evaluates the actual yield formulas in argument order (actual, item, co-product, scrap), each
        /// for the field it is written to. A formula is arithmetic over numbers and the object's numeric
        /// header fields by name (U_Quantity ...); an empty formula gives 0.
        /// </summary>
        public Tuple<FormulaResult, FormulaResult, FormulaResult, FormulaResult> CalculateExpression(string formula, string field, string formula2, string field2, string formula3, string field3, string formula4, string field4)
        {
            return Tuple.Create(Calculate(formula, field), Calculate(formula2, field2), Calculate(formula3, field3), Calculate(formula4, field4));
        }

        private FormulaResult Calculate(string formula, string field)
        {
            if (string.IsNullOrWhiteSpace(formula))
            {
                return new FormulaResult { IsNumberValue = true, NumberValue = 0d, TextValue = "0" };
            }
            var table = new DataTable();
            foreach (var information in FieldDictionary.GetFieldInformations)
            {
                Type type = Nullable.GetUnderlyingType(information.FieldType) ?? information.FieldType;
                if (information.DatabasePropertyName == field || !(type == typeof(double) || type == typeof(decimal) || type == typeof(int)))
                {
                    continue;
                }
                table.Columns.Add(information.DatabasePropertyName, typeof(double));
            }
            var row = table.NewRow();
            foreach (DataColumn column in table.Columns)
            {
                object value = FieldDictionary[column.ColumnName].Value;
                row[column] = value == null ? 0d : Convert.ToDouble(value);
            }
            try
            {
                table.Columns.Add(field, typeof(double), formula);
                table.Rows.Add(row);
                object result = row[field];
                if (result == DBNull.Value || double.IsNaN((double)result) || double.IsInfinity((double)result))
                {
                    return new FormulaResult { TextValue = Convert.ToString(result) };
                }
                return new FormulaResult { IsNumberValue = true, NumberValue = (double)result, TextValue = Convert.ToString(result) };
            }
            catch (Exception ex)
            {
                return new FormulaResult { TextValue = ex.Message };
            }
        }
    }
}
