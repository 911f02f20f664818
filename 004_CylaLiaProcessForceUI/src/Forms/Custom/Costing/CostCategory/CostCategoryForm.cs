/*
 * Prepares the cost category form when it opens. With the form frozen, it adds user fields taken
 * from a new, empty cost category document and clears this form's deletion flag. It then has
 * CostCategoryTools load the categories, set bindings, load the price lists and disable the
 * default category cell. The deletion flags, the current form id and the deleted row number live
 * in static fields, so every open instance of the form shares them.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostCategory;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.CostCategory;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostCategory
{
    #region CostCategoryForm.cs
    [LoadForm("DORBEFEN_CostCategory", @"UI/Forms/Custom/Costing/CostCategory/DORBEFEN_CostCategoryForm.xml", new string[] { "DORBEFEN_CCCT" }, RequiredLicenceType.Cost, RequiredLicenceType.CostCompatibilityList)]
    internal class CostCategoryForm : AbstractFormInitializer
    {
        #region Properties

        // Keyed by form UniqueID; InitializeForm sets the entry for each form it opens to false.
        public static Dictionary<string, bool> DeletionStates = new Dictionary<string, bool>();
        public static string CurrentFormUniqueId = "";
        public static int DeletedRowNo = -1;
        #endregion

        public CostCategoryForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Costing_CostCategory) as ICostCategory, ref form);

                // A reopened form whose UniqueID is already a key has its entry overwritten here,
                // because Add would throw on the duplicate key.
                if (DeletionStates.ContainsKey(form.UniqueID))
                    DeletionStates[form.UniqueID] = false;
                else
                    DeletionStates.Add(form.UniqueID, false);

                CostCategoryTools.LoadCostCategories(form);
                CostCategoryTools.SetBindings(form);
                CostCategoryTools.LoadPriceLists(form);
                CostCategoryTools.DisableDefaultCostCategoryCell(form);
                // Only a form that is not in view mode is switched to OK mode, so a form opened in
                // view mode stays in view mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, exception: exception);
            }
            finally
            {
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

        // Sets the same start values as the field initializers: no deletion flags, an empty id and
        // row -1.
        static CostCategoryForm()
        {
            DeletionStates = new Dictionary<string, bool>();
            CurrentFormUniqueId = "";
            DeletedRowNo = -1;
        }
    }
    #endregion CostCategoryForm.cs
}
