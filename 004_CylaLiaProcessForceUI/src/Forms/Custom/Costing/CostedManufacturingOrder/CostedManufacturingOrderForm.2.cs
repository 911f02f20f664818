/*
 * Opens the costed manufacturing order form with its MatTab folder selected. Under a freeze,
 * initialization selects that folder. The finally block then shows and unfreezes the form. Errors
 * go to ExceptionHandler.RegisterErrorAndDisplay, and the form is still shown after one. The
 * nested Controls and DataSources classes, with their materials, summary and resources sections,
 * hold no members here.
 */
using CylaLia.Core.CommonEventsArgs;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Databinding;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Costing.CostAccounting;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Events;
using CylaLia.ProcessForce.API.Documents.Manufacturing.ManufacturingOrder;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Data;
using CylaLia.ProcessForce.Data.ManufacturingOrder;
using CylaLia.ProcessForce.Data.Production;
using SAPbobsCOM;
using System;
using System.Data;
using CylaLia.ProcessForce.API.UI.Tools;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedManufacturingOrder
{
    /// <summary>
    /// Registered for the DORBEFEN_CostedMor form type and gated on the Costing licence alone.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/Costing/CostedManufacturingOrder/DORBEFEN_CostedManufacturingOrderForm.xml", new[] { "DORBEFEN_CostedMor" }, RequiredLicenceType.Costing, RequiredLicenceType.None)]
    internal partial class CostedManufacturingOrderForm : AbstractFormInitializer
    {
        public CostedManufacturingOrderForm(SAPbouiCOM.Application application)
            : base(application)
        {

        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                // The folder is selected while the form is frozen and still hidden, so the first
                // view shown already has MatTab active.
                SelectDefaultFolder(form);

            }
            catch (Exception e)
            {
                // If the lookup or selection fails, the error is displayed and the form still
                // opens, without that folder having been selected here.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SelectDefaultFolder(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;

            // The item with id MatTab is read as a Folder. Its Select call makes that page the
            // current one.
            SAPbouiCOM.Item item = items.Item("MatTab");
            SAPbouiCOM.Folder folder = item.Specific as SAPbouiCOM.Folder;

            try
            {
                folder.Select();
            }
            finally
            {
                // The folder, item and items wrappers are released in that order, also when Select
                // throws.
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(folder);
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        internal partial class Controls
        {
            internal partial class Header
            {
            }

            internal partial class Materials
            {
                internal partial class Columns
                {
                }
            }

            internal partial class Summary
            {
                internal partial class Columns
                {
                }
            }

            internal partial class Resources
            {
                internal partial class Columns
                {
                }
            }
        }

        internal partial class DataSources
        {
            internal partial class DataTables
            {
                internal partial class Materials
                {
                    internal partial class Columns
                    {
                    }
                }

                internal partial class Summary
                {
                    internal partial class Columns
                    {
                    }
                }

                internal partial class Resources
                {
                    internal partial class Columns
                    {
                    }
                }
            }

            internal partial class UserDataSources
            {
            }
        }
    }
}
