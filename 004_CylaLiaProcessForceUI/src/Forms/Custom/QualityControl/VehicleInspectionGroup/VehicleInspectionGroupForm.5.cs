/*
 * Sets up the DORBEFEN_VIG vehicle inspection group form, using the same sequence as the sampling
 * table form: freeze, base initialisation, report and register on error, then show and unfreeze.
 * It also carries IsObjectAlive, a helper that checks whether the form holds an item with a given
 * unique ID.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.VehicleInspectionGroup
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspectionGroup;
    using SAPbouiCOM;
    using Tools = CylaLia.Core.UI.Tools;
    using Exceptions = CylaLia.Core.Exceptions;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// Registered for form UID DORBEFEN_VIG; needs an SE licence and a Basic subscription.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm(XmlPath: "UI/Forms/Custom/QualityControl/VehicleInspectionGroup/DORBEFEN_VehicleInspectionGroupForm.xml", FormUID: new string[] { "DORBEFEN_VIG" }, LicenceType: RequiredLicenceType.SE, SubscriptionType: RequiredLicenceType.Basic)]
    [Log]
    internal class VehicleInspectionGroupForm : AbstractFormInitializer
    {
        public VehicleInspectionGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // The finally block undoes this freeze, so the form is unfrozen even when base
                // initialisation throws.
                form.Freeze(true);
                base.InitializeForm(form);
            }
            catch (Exception ex)
            {
                Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Walks form.Items one by one and stops at the first item whose UniqueID equals uniqueId,
        // using a case-sensitive ordinal match. An empty form or no match returns false. For
        // example, uniqueId "2" on a form with items "1" and "2" returns true after two steps.
        private bool IsObjectAlive(Form form, string uniqueId)
        {
            bool isAlives = false;
            System.Collections.IEnumerator enumerator = form.Items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Item currentItem = (Item)enumerator.Current;
                if (currentItem.UniqueID.Equals(uniqueId))
                {
                    isAlives = true;
                    break;
                }
            }

            return isAlives;
        }

        internal class Controls
        {
        }
    }
}
