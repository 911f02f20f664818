/*
 * Sets up the costed bill-of-materials selection criteria form. Initialization only freezes the
 * form, then shows and unfreezes it in finally. On an error, a status-bar message is shown with
 * its text key and the exception message, and the error is then registered.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using RequiredLicenceType = CylaLia.ProcessForce.UI.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterialsSelectionCriteria
{
    /// <summary>
    /// Here RequiredLicenceType refers to the ProcessForce UI enum, so each value is cast to the
    /// Core UI enum that the attribute takes.
    /// </summary>
    [LoadForm("DORBEFEN_CostedBomSC", "UI/Forms/Custom/Costing/CostedBillOfMaterialsSelectionCriteria/DORBEFEN_CostedBillOfMaterialsSelectionCriteriaForm.xml",new string[]{"CostedBomC"},(CylaLia.Core.UI.RequiredLicenceType)RequiredLicenceType.CostAccounting, (CylaLia.Core.UI.RequiredLicenceType)RequiredLicenceType.Base)]
    internal class CostedBillOfMaterialsSelectionCriteriaForm:AbstractFormInitializer
    {
        public CostedBillOfMaterialsSelectionCriteriaForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The message key is shown together with ex.Message, and RegisterError is called
                // on its own afterwards.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        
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
