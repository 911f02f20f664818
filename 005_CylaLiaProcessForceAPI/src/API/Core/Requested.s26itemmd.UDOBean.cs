namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>
        /// Makes the object read from the database a new one holding the same data, as a duplicated
        /// screen does (LoadToFormWithDuplicate): its key and numbering are cleared and every value of
        /// it and of its lines is to be written, so Add saves a copy.
        /// </summary>
        public void Clone()
        {
            foreach (ChildBeans child in childOrder)
            {
                foreach (ChildBeans row in child.Rows)
                {
                    MarkAllChanged(row.FieldDictionary);
                }
            }
            MarkAllChanged(FieldDictionary);
            foreach (string numbering in new[] { KeyName, "DocEntry", "DocNum" })
            {
                if (FieldDictionary.ContainsKey(numbering))
                {
                    FieldDictionary[numbering].Load(null);
                }
            }
        }

        private static void MarkAllChanged(FieldDictionary fields)
        {
            foreach (FieldInformation field in fields.GetFieldInformations)
            {
                field.IsChanged = true;
            }
        }
    }
}
