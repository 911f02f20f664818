using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// A UDO object bound to its form: read from and written to the form's DB data sources (the
    /// header table and the child tables, named with their '@'), with the steps the form's data
    /// events call around add, update, load and delete.
    /// </summary>
    public partial interface UIUDOBean
    {
        void LoadFromForm(Form form);

        /// <summary>
        /// Reads the object from the form; with full, what the user typed into the form's
        /// matrices is first written to their data sources (as the client does only on save).
        /// </summary>
        void LoadFromForm(Form form, bool full);

        /// <summary>Reads only the named child table (its child name or table name) from the form.</summary>
        void LoadFromForm(Form form, string childName);

        void LoadToForm(Form form);

        /// <summary>Writes only the named child table (its child name or table name), or "header", to the form.</summary>
        void LoadToForm(Form form, string childName);

        /// <summary>Checks the object before the form adds it; false (with ErrorDescription) cancels the add.</summary>
        bool LoadToFormBeforeAdd(Form form);

        /// <summary>Checks the object before the form updates it; false (with ErrorDescription) cancels the update.</summary>
        bool LoadToFormBeforeUpdate(Form form);

        void LoadToFormAfterLoad(Form form);

        /// <summary>Writes the object to the form as a new one: without its key and numbering.</summary>
        void LoadToFormWithDuplicate(Form form);

        void AfterAdd(bool actionSuccess);

        void AfterUpdate(bool actionSuccess);

        void AfterDelete(bool actionSuccess);
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public partial interface UIUDOBean
    {
        /// <summary>
        /// Reads from the form only the parts named: "header" for the header, a child table by its
        /// name, or the child table a matrix of the form shows, by the matrix's UID.
        /// </summary>
        void LoadFromForm(Form form, params string[] itemsToLoad);

        /// <summary>Writes to the form only the parts named: "header" for the header, a child table by its name.</summary>
        void LoadToForm(Form form, params string[] itemsToLoad);
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public partial interface UIUDOBean
    {
        /// <summary>
        /// Reads the object from the form for a save: with loadUpdate, what the user typed into the
        /// form's matrices is first written to their data sources (as with full).
        /// </summary>
        void LoadFromForm(Form form, bool loadUpdate, bool full = false);
    }

    public abstract partial class UDOBean
    {
        public void LoadFromForm(Form form, bool loadUpdate, bool full = false)
        {
            LoadFromForm(form, loadUpdate || full);
        }
    }
}
