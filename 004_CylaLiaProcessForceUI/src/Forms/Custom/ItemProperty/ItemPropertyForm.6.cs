/*
 * Sets up the item property form once it is loaded, and tells the resizing logic which of its
 * controls scale. InitializeForm gets the group combo box, sets the expand type on the group and
 * sub-line combo boxes, and fills the group list only when it has no values yet. Any exception
 * raised during setup is caught and shown on the status bar, so a failed setup still leaves the
 * form open. GetScalingData returns the four item ids that take part in resizing.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.ChooseFromList;
using SAPbouiCOM;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using RequiredLicenceType = CylaLia.Core.UI.RequiredLicenceType;
using SAPFormType = CylaLia.Core.UI.FormType;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty
{
    /// <summary>
    /// Registers the item property form with its XML layout, menu DORBEFEN_33, and the main and
    /// monitor licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrp", "UI/Forms/Custom/ItemProperty/DORBEFEN_ItemPropertyForm.xml"
       , new[] { "DORBEFEN_33" }
       , RequiredLicenceType.LicenseTypeMain
       , RequiredLicenceType.LicenseTypeMonitor
        )]
    class ItemPropertyForm : AbstractFormInitializer
    {
        public ItemPropertyForm(Application application) : base(application)
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal class Controls
        {
            internal class Words
            {
                internal class Columns
                {
                }
            }
        }

        internal class ChooseFromLists
        {
        }

        // PostSharp's Log aspect wraps this method with logging of its calls.
        [Log(AttributeTargetElements = MulticastTargets.Method, AttributeInclude = true)]
        public override void InitializeForm(Form form)
        {
            try
            {

                ComboBox grpCodeComboBox;
                // The "as" cast gives null if the item is not a combo box; the Count check below
                // then throws, and the catch block reports it.
                grpCodeComboBox = form.Items.Item("grpCodCmb").Specific as ComboBox;

                UITools.SetExpandTypeToCombobox(form, "grpCodCmb");
                UITools.SetExpandTypeToCombobox(form, "subLNoCmb");

                // Loading the groups only into an empty list keeps any values already on the combo
                // box and stops a second call from adding them again.
                if (grpCodeComboBox.ValidValues.Count == 0)
                {
                    ItemPropertyTools.SetGroupValidValues(grpCodeComboBox);
                }
            }
            catch (Exception exception)
            {
                // The message key selects the error text, and the exception message is passed
                // along with it as detail.
                StatusBarTools.DisplayErrorMessage(
                    "DORBEFEN_ItemProperty_FormInitError", exception.Message);
            }
        }
		
		[Log(AttributeTargetElements = MulticastTargets.Method, AttributeInclude = true)]
        public override List<Control> GetScalingData()
        {
            // The buttons "1" and "2" get one false flag, while the rectangle and the matrix get
            // two true flags.
            return new List<Control>()
       {
           new Control("1",false),
           new Control("2",false),
           new Control("iprWrdRct",true,true),
           new Control("iprWrdMtx",true,true),

       };
        }
    }
}
