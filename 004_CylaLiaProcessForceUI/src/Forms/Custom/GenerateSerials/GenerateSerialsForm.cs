/*
 * Fills the user data sources of a SAP Business One serial-generation form from the parent's Data,
 * then shows the form. InitializeForm first registers Data under the form's unique ID, then sets a
 * counter, the quantities, the item details and the warehouse. The maximum quantity depends on
 * which kind of parent opened the form.
 */
using System;
using System.Globalization;
using SAPbouiCOM;
using CylaLia.Core.DI.Data;
using System.Xml.Schema;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.GenerateSerials
{
    [LoadForm("DORBEFEN_GenSer", "UI/Forms/Custom/GenerateSerials/DORBEFEN_GenerateSerialsForm.xml", new string[] { "DORBEFEN_SerGenSP" }, RequiredLicenceType.Traceability, RequiredLicenceType.Base)]
    internal partial class GenerateSerialsForm : AbstractFormInitializer
    {
        public GenerateSerialsForm (Application app) : base(app) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The resource is keyed by form.UniqueID, so each open instance of this form has
                // its own "DataSer" entry.
                FormDataHolder.SetResource(form.UniqueID, "DataSer", Data);

                UserDataSources userDataSources;
                userDataSources = form.DataSources.UserDataSources;
                userDataSources.Item("Counter").Value = "1";
                userDataSources.Item("ParentUID").Value = ParentFormUID;
                // Invariant culture keeps the decimal point fixed, e.g. 2.5 is written as "2.5" on
                // any locale.
                userDataSources.Item("Qty").ValueEx = Data.Quantity.ToString(CultureInfo.InvariantCulture);
               
                // With an SAP parent, MaxQty equals Qty.
                if (ParentFormType == ParentType.SAP)
                {     
                    userDataSources.Item("MaxQty").ValueEx = Data.Quantity.ToString(CultureInfo.InvariantCulture);
                } 
                else
                {
                    // Any parent other than the client's serial screen stores a fixed -100 here, so the
                    // maximum is not tied to Data.Quantity.
                    userDataSources.Item("MaxQty").ValueEx = "-100";
                }

                userDataSources.Item("ItemCode").Value = Data.ItemCode;
                // The item name is looked up by item code and is not taken from Data.
                userDataSources.Item("ItemName").Value = ItemUtils.GetItemName("" , Data.ItemCode);        
                userDataSources.Item("Revision").Value = Data.Revision;
                userDataSources.Item("Class").Value = Data.Classification;

                userDataSources.Item("Whs").Value = Whs;
                // The form is shown only after every data source has been set.
                form.Visible = true;
            }
            catch(Exception)
            {
                throw;
            }
        }
    }
}
