/*
 * Finishes setup of the vehicle inspection group form after its XML layout loads. InitializeForm
 * only freezes the form, reports any failure on the status bar and registers it, and in every case
 * shows and unfreezes the form. IsObjectAlive checks whether an item with a given unique ID exists
 * on a form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.WarehouseInventory.Generic.ManualInventoryCount;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.VehicleInspectionGroup
{
    /// <summary>
    /// The LoadForm attribute ties this class to form type DORBEFEN_VIG and its XML layout; this class
    /// only finishes setup after the form loads.
    /// </summary>
    [UsedImplicitly]
    [LoadForm("UI/Forms/Custom/QualityControl/VehicleInspectionGroup/DORBEFEN_VehicleInspectionGroupForm.xml", new[] { "DORBEFEN_VIG" })]
    class VehicleInspectionGroupForm : AbstractFormInitializer
    {
        [Log]
        public VehicleInspectionGroupForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // These run in finally so the form becomes visible and redraws even when the
                // freeze threw.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Walks form.Items one by one and returns true at the first item whose UniqueID equals
        // uniqueId. The string comparison is ordinal and case-sensitive. A form with no matching
        // item, or with no items at all, gives false.
        private bool IsObjectAlive(Form form, string uniqueId)
        {
            bool isAlive = false;
            var enumerator = form.Items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (((Item)enumerator.Current).UniqueID == uniqueId)
                {
                    isAlive = true;

                    break;
                }
            }

            return isAlive;
        }

        // Declares only an empty constructor.
        [UsedImplicitly]
        internal class Controls
        {
            public Controls()
            {
            }
        }
    }
}
