using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        public void LoadToForm(Form form, params string[] itemsToLoad)
        {
            foreach (string name in itemsToLoad)
            {
                if (string.Equals(name, "header", StringComparison.OrdinalIgnoreCase))
                {
                    DBDataSource header = Source(form, TableName);
                    if (header != null)
                    {
                        if (header.Size == 0)
                        {
                            header.InsertRecord(0);
                        }
                        WriteRecord(header, header.Offset, FieldDictionary);
                    }
                }
                else
                {
                    WriteChild(form, Child(childs.ContainsKey(name) ? name : MatrixTable(form, name)));
                }
            }
        }
    }
}
