// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Small helpers on the client's form items: combo boxes, grid columns.
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static partial class UITools
    {
        /// <summary>Gives the grid column the golden arrow that opens the object (of the type given) its cell names.</summary>
        public static void AddYellowArrowToGrid(Form form, string gridUID, string columnUID, string linkedObjectType)
        {
            Grid grid = (Grid)form.Items.Item(gridUID).Specific;
            ((EditTextColumn)grid.Columns.Item(columnUID)).LinkedObjectType = linkedObjectType;
        }

        /// <summary>Shows the combo box's descriptions instead of its values.</summary>
        public static void SetExpandTypeToCombobox(this Form form, string comboBoxUID)
        {
            ((ComboBox)form.Items.Item(comboBoxUID).Specific).ExpandType = BoExpandType.et_DescriptionOnly;
        }

        /// <summary>Sets how the combo box columns of a matrix or grid show their values.</summary>
        public static void SetExpandTypeToCombobox(this Form form, string itemUID, string[] columnUIDs, BoExpandType expandType)
        {
            object specific = form.Items.Item(itemUID).Specific;
            foreach (string columnUID in columnUIDs)
            {
                if (specific is Matrix matrix) matrix.Columns.Item(columnUID).ExpandType = expandType;
                else if (specific is Grid grid) ((ComboBoxColumn)grid.Columns.Item(columnUID)).ExpandType = expandType;
            }
        }

        /// <summary>Removes every valid value of the combo box.</summary>
        public static void ClearComboBox(ComboBox comboBox)
        {
            while (comboBox.ValidValues.Count > 0)
            {
                comboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
        }

        /// <summary>Removes every valid value and adds the one given back as the only one.</summary>
        public static void ClearComboBox(ComboBox comboBox, string value, string description)
        {
            ClearComboBox(comboBox);
            comboBox.ValidValues.Add(value, description);
        }

        /// <summary>Makes every combo box column of the grid show descriptions.</summary>
        public static void ShowComboBoxDescriptionForGrid(object gridSpecific)
        {
            Grid grid = (Grid)gridSpecific;
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                if (grid.Columns.Item(i) is ComboBoxColumn column) column.DisplayType = BoComboDisplayType.cdt_Description;
            }
        }
    }
}
