using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        public void LoadFromForm(Form form, params string[] itemsToLoad)
        {
            foreach (string name in itemsToLoad)
            {
                if (string.Equals(name, "header", StringComparison.OrdinalIgnoreCase))
                {
                    DBDataSource header = Source(form, TableName);
                    if (header != null && header.Size > 0)
                    {
                        ReadRecord(header, header.Offset, FieldDictionary);
                    }
                }
                else
                {
                    ReadChild(form, Child(childs.ContainsKey(name) ? name : MatrixTable(form, name)));
                }
            }
        }

        /// <summary>The table (without its "@") that the columns of the form's matrix are bound to.</summary>
        private static string MatrixTable(Form form, string matrixUid)
        {
            Matrix matrix = (Matrix)form.Items.Item(matrixUid).Specific;
            for (int i = 0; i < matrix.Columns.Count; i++)
            {
                DataBind bind = matrix.Columns.Item(i).DataBind;
                if (bind.DataBound && !string.IsNullOrEmpty(bind.TableName))
                {
                    return bind.TableName.TrimStart('@');
                }
            }
            throw new ArgumentException(string.Format("The matrix {0} shows no table.", matrixUid), "matrixUid");
        }
    }
}
