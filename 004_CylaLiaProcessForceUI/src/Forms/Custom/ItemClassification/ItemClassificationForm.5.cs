/*
 * Declares a form initializer that its LoadForm attribute ties to a form id, an XML layout path, a
 * one-element string array and two licence types, and whose InitializeForm adds no setup of its
 * own.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassification
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    using System.Runtime.CompilerServices;


    /// <summary>
    /// ItemClassificationForm
    /// </summary>
    [LoadForm("DORBEFEN_ItemClass", @"UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", new[] { "DORBEFEN_32" }, RequiredLicenceType.ProdSchedule, RequiredLicenceType.Enterprise)]
    internal class ItemClassificationForm : AbstractFormInitializer
    {
        // Passes the SAP UI application object to the base class unchanged; this class keeps no
        // state.
        public ItemClassificationForm(Application appl) : base(appl)
        {
        }

        public override void InitializeForm(Form form)
        {
        }
    }
}
