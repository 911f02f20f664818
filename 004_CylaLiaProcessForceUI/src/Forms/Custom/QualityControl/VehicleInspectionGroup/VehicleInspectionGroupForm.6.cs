/*
 * Shows the vehicle inspection group form: it freezes the form, then always shows and unfreezes it
 * in finally. Errors are shown in the status bar and registered. A private helper tells whether an
 * item with a given UniqueID is present on a form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Api.Documents.Planning.ProductionForecast;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.VehicleInspectionGroup
{
    [LoadForm("UI/Forms/Custom/QualityControl/VehicleInspectionGroup/DORBEFEN_VehicleInspectionGroupForm.xml", "DORBEFEN_VIG")]
    class VehicleInspectionGroupForm : AbstractFormInitializer
    {
        public VehicleInspectionGroupForm(SAPbouiCOM.Application application) : base(application)
        {

        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing is the only setup step; the finally block reverses it.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form is made visible before it is unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Walks the form's Items collection and compares each UniqueID with an exact,
        /// case-sensitive string match, stopping at the first hit. For example, with items "1",
        /// "2", "Grid" and uniqueId "2", it returns true on the second item. It returns false for a
        /// form with no items or no match.
        /// </summary>
        private bool IsObjectAlive(SAPbouiCOM.Form form, string uniqueId)
        {
            bool bAlive = false;
            System.Collections.IEnumerator formsEnum = form.Items.GetEnumerator();
            while (formsEnum.MoveNext())
            {
                if (((SAPbouiCOM.Item)formsEnum.Current).UniqueID == uniqueId)
                {
                    bAlive = true;
                    break;
                }
            }
            return bAlive;
        }


        /// <summary>
        /// Empty placeholder; it holds only a constructor.
        /// </summary>
        internal class Controls
        {
            public Controls()
            {

            }

        }
    }
}
