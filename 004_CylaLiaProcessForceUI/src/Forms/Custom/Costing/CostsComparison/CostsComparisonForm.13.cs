/*
 * Sets up a cost comparison form when it loads. The LoadForm attribute gives the form's
 * identifier, layout file, object identifiers and licence types, and InitializeForm does the
 * setup. InitializeForm freezes the form, asks the factory for a cost comparison document and
 * passes it with the form to the user-field initializer. Whether or not that succeeds, the form is
 * then shown and unfrozen.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.Menus.Collections;
using SAPbouiCOM;
using CylaLia.Core.Mtx.Helpers;
using CylaLia.ProcessForce.UI.Mtx.Resizing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The identifier, XML path, one-item string array and two licence types are attribute data.
    /// The shown code never reads them.
    /// </summary>
    [LoadForm("DORBEFEN_CostsComp",
        "UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", 
        new string[] { "DORBEFEN_OCMP" },
        RequiredLicenceType.Start, RequiredLicenceType.CostAccounting)]
    [PostSharp.Patterns.Diagnostics.Log]
    class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(Application application) : base(application)
        {
        }

        // The form is frozen while it is changed, so the user does not see partial updates.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The document is created with an empty string as its first argument. The `as`
                // cast gives null instead of throwing if the factory returns an object that is not
                // an ICostsComparison.
                var doc = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostComparison) as ICostsComparison;
                // The form goes in by `ref`, so the initializer may hand back a different form
                // object in this variable.
                CylaLia.ProcessForce.API.UI.Tools.UDFInitializator.InitializeUserFields(doc, ref form);
            }
            catch (System.Exception ex)
            {
                // The error is reported and then swallowed, so a setup failure never reaches the
                // caller and the finally block still runs.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }

            finally
            {
                // The form is made visible even if setup failed partway, and Freeze(false) is
                // called even if Freeze(true) threw.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }

            internal class BatchSizes
            {
                public BatchSizes()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
        internal class ContextMenu
        {
            public ContextMenu()
            {
            }
        }
    }
}
