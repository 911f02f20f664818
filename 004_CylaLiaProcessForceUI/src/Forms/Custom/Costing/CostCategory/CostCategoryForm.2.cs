/*
 * Prepares the cost category form when it opens. It first binds user-defined fields from a fresh
 * cost category document and resets this form's deletion flag. It then has CostCategoryTools load
 * the rows, set the bindings and lock the default category cell, and finally puts the form into OK
 * mode. Deletion tracking is kept in static state keyed by form UniqueID, so every open instance
 * of the form shares one dictionary and one row marker.
 */
using System;
using System.Collections.Generic;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

using CylaLia.ProcessForce.API.Documents.Costing.CostCategory;
using CylaLia.ProcessForce.API.UI.Tools;

using UDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;
using UdoObjectType = CylaLia.ProcessForce.API.Core.ObjectTypes;

using CylaLia.ProcessForce.UI.Events.Custom.Costing.CostCategory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostCategory
{
    [LoadForm("UI/Forms/Custom/Costing/CostCategory/DORBEFEN_CostCategoryForm.xml", new string[] { "DORBEFEN_CCCT" }, RequiredLicenceType.SoftOSLA)]
    internal partial class CostCategoryForm : AbstractFormInitializer
    {
        // Runs once, before the form class is first used, so the shared deletion state exists
        // before any form initializes; DeletedRowNo starts at -1 rather than a valid row index.
        static CostCategoryForm()
        {
            DeletionStates = new Dictionary<string, bool>();
            CurrentFormUniqueId = "";
            DeletedRowNo = -1;
        }

        public CostCategoryForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {   
                form.Freeze(true);

                ICostCategory costCategory = UDO.CreateDocument("", UdoObjectType.PFC_CostCategory) as ICostCategory;
                UDFInitializator.InitializeUserFields(costCategory, ref form);

                // A UniqueID already present is reset in place instead of added, because
                // Dictionary.Add throws on a duplicate key.
                if (DeletionStates.ContainsKey(form.UniqueID))
                    DeletionStates[form.UniqueID] = false;
                else
                    DeletionStates.Add(form.UniqueID, false);

                CostCategoryTools.LoadCostCategories(form);
                CostCategoryTools.SetBindings(form);
                CostCategoryTools.DisableDefaultCostCategoryCell(form);

                // A form in view mode keeps that mode; any other mode becomes OK mode, so the
                // freshly loaded rows do not count as pending changes.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                // The finally block shows and unfreezes the form even when setup throws, so the
                // error path never leaves a hidden, frozen window.
                form.Visible = true;

                form.Freeze(false);
            }
        }

        internal class Controls
        {
            internal class CostCategories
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
                internal class CostCategories
                {
                    internal class Columns
                    {
                    }
                }
            }
        }

        internal class ContextMenuItems
        {
        }
    }
}
