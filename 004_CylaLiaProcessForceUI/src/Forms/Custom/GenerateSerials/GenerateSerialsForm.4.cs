/*
 * Fills the serial-generation form's user data sources from Data, ParentFormUID and Whs, stores
 * Data for the form UID under "DataSer", and shows the form. MaxQty follows the same rule as in
 * the batch form: the quantity for a Line parent, -100 otherwise.
 */
#region Using directives

using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.ProcessForce.API.Reconfiguration.Batch;
using CylaLia.ProcessForce.PFSerializer;
using CylaLia.ProcessForce.UI.Licences;
using Microsoft.CSharp.RuntimeBinder;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Forms.DataModels;
using System.Globalization;
using CylaLia.Core.DI;
using SystemInformation = CylaLia.Core.DI.SystemInformation;

#endregion Using directives


namespace CylaLia.ProcessForce.UI.Forms.Custom.GenerateSerials
{
    /// <summary>
    /// Loads form type DORBEFEN_SerGenSP; Data, ParentFormUID, ParentFormType and Whs must be set
    /// before InitializeForm runs.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/GenerateSerials/DORBEFEN_GenerateSerialsForm.xml", "DORBEFEN_SerGenSP")]
    internal class GenerateSerialsForm : AbstractFormInitializer
    {
        public GenerateSerialsForm(Application app) : base(app)
        {
        }
        public override void InitializeForm(Form form)
        {
            // Data is stored first, so it is in FormDataHolder even if a later step throws.
            FormDataHolder.SetResource(form.UniqueID, "DataSer", Data);

            var UDS = form.DataSources.UserDataSources;
            UDS.Item("Counter").Value = "1";
            UDS.Item("ParentUID").Value = ParentFormUID;
            // InvariantCulture writes Quantity with "." as the decimal separator whatever the
            // user's locale.
            UDS.Item("Qty").ValueEx = Data.Quantity.ToString(CultureInfo.InvariantCulture);

            if (ParentFormType == SourceFormTypeEnum.Line)
            {
                UDS.Item("MaxQty").ValueEx = Data.Quantity.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                UDS.Item("MaxQty").ValueEx = "-100";
            }

            UDS.Item("ItemCode").Value = Data.ItemCode;
            UDS.Item("ItemName").Value = ItemUtils.GetItemName(string.Empty, Data.ItemCode);
            UDS.Item("Revision").Value = Data.Revision;
            UDS.Item("Class").Value = Data.Classification;
            UDS.Item("Whs").Value = Whs;
            // There is no try block or freeze here. An exception from any step above propagates,
            // and the form stays hidden because Visible is set only at the end.
            form.Visible = true;
        }
    }
}
