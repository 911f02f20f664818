/*
 * Opens the costs comparison form, which requires a DynamicCosting licence, and sets up its
 * user-defined fields. InitializeForm freezes the form and creates a costs comparison document
 * through the UDO factory. It passes that document and the form, by reference, to
 * UDFInitializator.InitializeUserFields. Any failure is shown and registered, and the form is
 * always shown and unfrozen afterwards. The nested classes contain only constructors and group
 * controls, data sources, choose from lists, context menus and batch sizes.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Exceptions.Costing;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp.Data;
using CylaLia.ProcessForce.UI.Forms.Costing.ResourcesCostsSplit;
using CylaLia.ProcessForce.DI.Database.SystemTables;
using CylaLia.ProcessForce.UI.Forms.Costing.RollUp;
using System.Linq.Expressions;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.RollUp;
using CylaLia.Core;
using CylaLia.ProcessForce.UI.Forms.Costing.Resources;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    /// <summary>
    /// Links this initializer to its XML layout and the DORBEFEN_OCMP form type.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new string[] { "DORBEFEN_OCMP" }, RequiredLicenceType.DynamicCosting)]
    internal class CostsComparisonForm : AbstractFormInitializer
    {
        /// <summary>
        /// Creates new instance of the form
        /// </summary>
        /// <param name="application">SAP Application Instance</param>
        public CostsComparisonForm(Application application) : base(application) { }

        #region Base

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // The as cast passes null if the factory returns a different type. Because the
                // form goes in by ref, the initializer may replace the reference that the finally
                // block then shows and unfreezes.
                API.UI.Tools.UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ProcessForce_CostsComparison) as ICostsComparison, ref form);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs after success or failure, so the form is never left hidden or frozen by
                // this method.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        #endregion

        #region Classes

        internal partial class Controls
        {
            public Controls() { }
        }
        internal partial class DataSources
        {
            public DataSources() { }
        }
        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
        internal class ContextMenu
        {
            public ContextMenu() { }
        }
        internal partial class Controls
        {
            internal partial class BatchSizes
            {
                public BatchSizes() { }
            }
        }
        internal partial class DataSources
        {
            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }
        internal partial class Controls
        {
            internal partial class BatchSizes
            {
                internal class Columns
                {
                    public Columns() { }
                }
            }
        }
        #endregion
    }
}
