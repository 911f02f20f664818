using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>Shows a child table written to the form: each matrix with a column bound to its
        /// data source reads its rows from it again.</summary>
        private static void ShowInMatrices(Form form, DBDataSource source)
        {
            for (int i = 0; i < form.Items.Count; i++)
            {
                Item item = form.Items.Item(i);
                if (item.Type != BoFormItemTypes.it_MATRIX)
                {
                    continue;
                }
                var matrix = (Matrix)item.Specific;
                for (int c = 0; c < matrix.Columns.Count; c++)
                {
                    if (string.Equals(matrix.Columns.Item(c).DataBind.TableName, source.TableName, StringComparison.OrdinalIgnoreCase))
                    {
                        matrix.LoadFromDataSource();
                        break;
                    }
                }
            }
        }
    }
}
