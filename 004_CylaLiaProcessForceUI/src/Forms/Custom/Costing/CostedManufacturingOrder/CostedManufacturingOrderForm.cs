/*
 * Prepares the costed manufacturing order form on load by freezing it and selecting the materials
 * tab as the starting folder. Any exception is registered and displayed rather than propagated. In
 * every case the form is then shown and unfrozen. The nested Controls class holds the materials
 * tab item ID, while the other nested classes group materials, summary and resources names and are
 * empty.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;

using SAPbouiCOM;
using Tools = CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedManufacturingOrder
{
    /// <summary>
    /// Ties this initializer to its form ID, XML layout and parent menu, and requires the
    /// CostAccounting licence.
    /// </summary>
    [LoadForm(formID: "DORBEFEN_CstdMoMts", path: "UI/Forms/Custom/Costing/CostedManufacturingOrder/DORBEFEN_CostedManufacturingOrderForm.xml", parentMenuUID: new string[] { "DORBEFEN_CostedMor" }, licence: RequiredLicenceType.CostAccounting)]
    internal class CostedManufacturingOrderForm : AbstractFormInitializer
    {
        public CostedManufacturingOrderForm(Application application) : base(application)
        {
        }

        // The tab is selected while the form is frozen, so the switch is not redrawn step by step.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                SelectDefaultFolder(form);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Always shows and unfreezes the form, so a failed tab selection does not leave it
                // hidden or frozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Selecting through the item's Specific object, cast to Folder, switches the form to the
        // materials tab. The folder, its item and the Items collection are released in reverse
        // order in the finally block.
        private void SelectDefaultFolder(Form form)
        {
            var items = form.Items;
            var folderItem = items.Item(Controls.Header.MaterialsTab);
            var folder = folderItem.Specific as Folder;

            try
            {
                folder.Select();
            }
            finally
            {
                Tools.Memory.ReleaseComObject(folder);
                Tools.Memory.ReleaseComObject(folderItem);
                Tools.Memory.ReleaseComObject(items);
            }
        }

        internal class Controls
        {
            internal class Header
            {
                /// <summary>
                /// Item ID of the materials folder that SelectDefaultFolder opens on load.
                /// </summary>
                internal const string MaterialsTab = "MatTab";
            }

            internal class Materials
            {
                internal class Columns
                {
                }
            }

            internal class Summary
            {
                internal class Columns
                {
                }
            }

            internal class Resources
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
                internal class Materials
                {
                    internal class Columns
                    {
                    }
                }

                internal class Summary
                {
                    internal class Columns
                    {
                    }
                }

                internal class Resources
                {
                    internal class Columns
                    {
                    }
                }
            }

            internal class UserDataSources
            {
            }
        }
    }
}
