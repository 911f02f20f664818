/*
 * Prepares the costed bill of materials selection criteria form, whose initialization only freezes
 * the form and then shows and unfreezes it in finally. Failures are handled differently from the
 * neighbouring forms. A status bar error built from the DORBEFEN_ProcessForceForm_FormInitError
 * message key comes first, with the exception text as its argument. ExceptionHandler.RegisterError
 * is called after it.
 */
using CylaLia.Core.DataBinding;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.CommonUIMethods;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Events;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp.Data;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Data;
using CylaLia.ProcessForce.Data.Production;
using SAPbobsCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterialsSelectionCriteria
{
    [LoadForm(@"UI/Forms/Custom/Costing/CostedBillOfMaterialsSelectionCriteria/DORBEFEN_CostedBillOfMaterialsSelectionCriteriaForm.xml", new[] { "CostedBomC" }, RequiredLicenceType.Costing, RequiredLicenceType.None)]
    internal class CostedBillOfMaterialsSelectionCriteriaForm : AbstractFormInitializer
    {
        public CostedBillOfMaterialsSelectionCriteriaForm(SAPbouiCOM.Application application)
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
                // The status bar call runs before registration, so the user sees the message even
                // if RegisterError itself throws.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Because this runs in finally, the form opens even after an error.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Controls, DataSources and ChooseFromLists hold no members and play no part in
        // initialization.
        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
