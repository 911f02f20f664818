/*
 * Sets up the material list form on load: a material list document is created so its user-defined
 * fields can be placed on the form, the items tab is selected, and the matrix's issue type column
 * is set to show descriptions only. The form is frozen while this runs and unfrozen and made
 * visible in a finally block, so a failure still leaves it usable. Errors are reported through the
 * exception handler instead of being rethrown. Each COM object fetched during setup is released in
 * a finally block.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaterialList
{
    /// <summary>
    /// Ties this initializer to the form type and its XML layout, together with the licence types
    /// listed.
    /// </summary>
    [LoadForm("DORBEFEN_MatList", "UI/Forms/Custom/PlantMaintenance/MaterialList/MaterialListForm.xml", new[] { "DORBEFEN_MatList" }, RequiredLicenceType.StandardEdition, RequiredLicenceType.Foundation)]
    class MaterialListForm : AbstractFormInitializer
    {
        public MaterialListForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // The document is needed only so InitializeUserFields can read its user fields and
                // add them to the form.
                IMaterialList matList = UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialList);

                // The user fields are added before the tab is selected and the combo boxes are
                // set.
                UDFInitializator.InitializeUserFields(matList, ref form);
                SelectFolder(form);
                InitializeComboBoxes(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Showing the form here, not in the try block, means it also appears when a setup
                // step throws.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Makes the form open on the "ItemsTab" folder; the COM wrappers are released in the
        // reverse order of their lookup.
        private void SelectFolder(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var item = items.Item("ItemsTab");
            var specific = (item.Specific as Folder);
            try
            {
                specific.Select();
            }
            finally
            {
                Memory.ReleaseComObject(specific);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
        private void InitializeComboBoxes(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            try
            {
                var item = items.Item("DORBEFEN_MLT1");
                var matrix = item.Specific as Matrix;
                var columns = matrix.Columns;
                var column = columns.Item("IssueType");
                // The inner finally releases column, columns, matrix and item; the outer one
                // releases the items collection, also when the lookup of "DORBEFEN_MLT1" fails.
                try
                {
                    // With description-only expansion, the combo box cells show the valid-value
                    // descriptions rather than the stored values.
                    column.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(column);
                    Memory.ReleaseComObject(columns);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                }
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }
        // These nested classes and the ones after it are empty groupings with no members here.
        internal class Controls
        {
            internal class Header
            {
            }
            internal class Items
            {
                internal class Columns
                {
                }
            }
        }
        internal class DataSources
        {
            internal class DataTables
            {
            }
            internal class UserDataSources
            {
                internal class Header
                {
                }
            }
        }
        internal class ChooseFromLists
        {
            internal class Header
            {
            }
            internal class Items
            {
            }
        }
        internal class ContextMenu
        {
        }
    }
}
