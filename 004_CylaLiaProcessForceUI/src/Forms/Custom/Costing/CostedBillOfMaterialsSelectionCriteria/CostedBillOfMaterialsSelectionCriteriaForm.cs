/*
 * Sets up the costed bill of materials selection criteria form, which is loaded from the XML
 * layout named in its attribute and requires the licence types listed there. Initialization
 * freezes the form, reports any failure on the status bar and in the error log, and then always
 * makes the form visible and unfreezes it.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.QueryResult;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterialsSelectionCriteria
{
    [LoadForm("DORBEFEN_CostedBomSC",
              @"UI/Forms/Custom/Costing/CostedBillOfMaterialsSelectionCriteria/DORBEFEN_CostedBillOfMaterialsSelectionCriteriaForm.xml",
              new string[] { "CostedBomC" }, RequiredLicenceType.PF_SCC, RequiredLicenceType.PF)]
    internal class CostedBillOfMaterialsSelectionCriteriaForm : AbstractFormInitializer
    {
        public CostedBillOfMaterialsSelectionCriteriaForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // Shows the message for this key with the exception text on the status bar, then
                // registers the error with the exception attached.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This runs even when freezing failed, so the form is never left hidden or frozen.
                // Freeze(false) pairs with the Freeze(true) call in the try block.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls()
            {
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
    }
}
