using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class ChildBeans
    {
        private List<string> timeFieldNames;

        /// <summary>Marks the line's time fields (read once per table, as the definitions are).</summary>
        private void MarkTimeFields(FieldDictionary fields)
        {
            if (timeFieldNames == null)
            {
                var all = BeanFields.Create(definitions, null);
                BeanFields.MarkTimeUserFields(all, TableName, MasterBean.Token);
                timeFieldNames = all.GetFieldInformations.Where(p => p.IsTime).Select(p => p.DatabasePropertyName).ToList();
            }
            foreach (string name in timeFieldNames)
            {
                fields[name].IsTime = true;
            }
        }
    }
}
