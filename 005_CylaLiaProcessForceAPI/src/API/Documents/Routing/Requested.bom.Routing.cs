using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.Routing
{
    public partial class Routing
    {
        /// <summary>
        /// Writes the routing to the form, as LoadToForm, leaving the form's combo boxes (their valid
        /// values) as they are; this bean's LoadToForm writes only the data sources and touches no combo
        /// box, so the two do the same.
        /// </summary>
        public void LoadToFormVithoutComboboxes(Form form)
        {
            LoadToForm(form);
        }

        /// <summary>
        /// As LoadToFormVithoutComboboxes, then empties the resource grid's data table (OprRscDT), so
        /// that the grid, refilled from the data source after it (the screen's resource combo change),
        /// writes no rows of before the reload back into the data source.
        /// </summary>
        public void LoadToFormVithoutComboBoxesClearingDT(Form form)
        {
            LoadToFormVithoutComboboxes(form);
            form.DataSources.DataTables.Item("OprRscDT").Rows.Clear();
        }
    }
}
