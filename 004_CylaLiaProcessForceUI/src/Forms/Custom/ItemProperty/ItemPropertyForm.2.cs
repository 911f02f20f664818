/*
 * Sets up the item property screen after it opens. InitializeForm sets the expand type on the
 * group and sub-line combo boxes, then fills the group combo with values if it has none.
 * GetScalingData tells the base initializer which items take part in resizing. Any exception
 * during setup is shown in the status bar instead of propagating. The nested Controls, DataSources
 * and ChooseFromLists classes hold no members, only default constructors.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty
{
    using System;
    [global::CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_ItemPrp", "UI/Forms/Custom/ItemProperty/DORBEFEN_ItemPropertyForm.xml", new string[] {
        "DORBEFEN_33"}, ((global::CylaLia.Core.UI.Attributes.RequiredLicenceType)(4)), ((global::CylaLia.Core.UI.Attributes.RequiredLicenceType)(1)))]
    internal class ItemPropertyForm : global::CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        
        public ItemPropertyForm(global::SAPbouiCOM.Application application) : 
                base(application)
        {
        }
        
        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
            try
            {
                // The cast uses "as", so an item that is not a combo box yields null, and the
                // later ValidValues read then throws into the catch below.
                global::SAPbouiCOM.ComboBox grpCodCmb = (form.Items.Item("grpCodCmb").Specific as global::SAPbouiCOM.ComboBox);
                global::CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "grpCodCmb");
                global::CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "subLNoCmb");
                // Values are added only to an empty list, so entries that are already present,
                // such as ones defined in the form XML, are not added a second time.
                if ((grpCodCmb.ValidValues.Count == 0))
                {
                    global::CylaLia.ProcessForce.UI.Events.Custom.ItemProperty.ItemPropertyTools.SetGroupValidValues(grpCodCmb);
                }
            }
            catch (Exception exception)
            {
                // The key selects the error text and the exception message is passed with it.
                // Setup stops at the failing step, so any later steps in the try block are
                // skipped.
                global::CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", exception.Message);
            }
            return;
        }
        
        public override global::System.Collections.Generic.List<global::CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            // Items "1" and "2" get a single false flag, and the two iprWrd items get two true
            // flags; the base class receives the list in this order.
            return new global::System.Collections.Generic.List<global::CylaLia.Core.UI.Resizing.Control>() {
                        new global::CylaLia.Core.UI.Resizing.Control("1", false),
                        new global::CylaLia.Core.UI.Resizing.Control("2", false),
                        new global::CylaLia.Core.UI.Resizing.Control("iprWrdRct", true, true),
                        new global::CylaLia.Core.UI.Resizing.Control("iprWrdMtx", true, true)};
        }
        
        internal class Controls
        {
            
            public Controls()
            {
            }
            
            internal class Words
            {
                
                public Words()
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
    }
}
