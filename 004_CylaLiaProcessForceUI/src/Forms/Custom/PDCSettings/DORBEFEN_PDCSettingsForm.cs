/*
 * Sets up the "DORBEFEN_PDCSettings" form. It fills the activity-type combo from table OCLT and
 * switches ten combos to show only descriptions. It then binds the user fields of a DORBEFEN_OPDCS
 * settings document and lets the form resizer run. Errors during the combo setup are silently
 * ignored and the remaining steps still run. Errors in the later steps propagate to the caller,
 * because those steps sit outside any try.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.ControlWrappers;
using CylaLia.Core.UI.Forms.Utils;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Enumerators.Other;
using CylaLia.ProcessForce.API.UI.Sorting;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Licensing.Helpers.Licence;
using CylaLia.ProcessForce.UI.Events.CommunityItem;
using CylaLia.ProcessForce.UI.Events.CommunityMenu;
using SAPbouiCOM;
using System;
using Enumerators = CylaLia.ProcessForce.API.Enumerators;
using UIInitializator = CylaLia.Core.UI.UIInitializator;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PDCSettings
{
    /// <summary>
    /// Registers this initializer for form type "DORBEFEN_PDCSettings", loaded from the named XML, and
    /// gated by the listed licence types.
    /// </summary>
    [LoadForm("DORBEFEN_PDCSettings", "UI/Forms/Custom/PDCSettings/DORBEFEN_PDCSettingsForm.xml", new string[] { "DORBEFEN_PDCSettings" }, RequiredLicenceType.StockMemoryUnit, RequiredLicenceType.Basic)]
    internal class DORBEFEN_PDCSettingsForm : AbstractFormInitializer
    {
        public DORBEFEN_PDCSettingsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // newForm is the copy passed by ref to InitializeUserFields and captured by the resize
            // thread.
            Form newForm = form;

            try
            {
                // This runs first inside the try, so if it throws, the whole ExpandType loop below
                // is skipped.
                SetActivityTypes(newForm);

                // With description-only expansion, "actTypCbx" displays each OCLT Name while its
                // selected value stays the Code.
                foreach (string comboUid in new string[] { "themeCbx", "colorCbx", "langCbx", "dftSchCbx", "autLftCbx", "activCbx", "actTypCbx", "rcpMode", "issMode", "ranWegCbx" })
                {
                    Item comboItem = newForm.Items.Item(comboUid);
                    ComboBox comboBox = comboItem.Specific;
                    comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                }
            }
            catch (Exception)
            {
            }

            // This sits outside the try, so a failure here aborts the initializer and the resize
            // steps after it never run.
            UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPDCS) as API.Documents.PDCSettings.IPDCSettings, ref newForm);

            (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(newForm);
            // After a 10 ms pause, this thread resizes the form to at least originalXmlWidth by
            // originalXmlHeight and never shrinks it. For example, a width of 500 against 700
            // becomes 700. Any exception is discarded.
            new System.Threading.Thread(() =>
            {
                try
                {
                    System.Threading.Thread.Sleep(10);
                    newForm.Freeze(true);
                    int newHeight = newForm.Height < originalXmlHeight ? originalXmlHeight : newForm.Height;
                    int newWidth = newForm.Width < originalXmlWidth ? originalXmlWidth : newForm.Width;
                    newForm.Resize(newWidth, newHeight);
                    newForm.Freeze(false);
                }
                catch
                { }
            }).Start();
        }

        // Adds one combo entry per row of OCLT, using Code (converted to a string) as the value
        // and Name as the description. The query is run with an empty parameter string.
        private void SetActivityTypes(Form form)
        {
            var items = form.Items;

            Item pdcActivityItem = items.Item("actTypCbx");
            ComboBox pdcActivityCbx = pdcActivityItem.Specific as ComboBox;

            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "OCLT";
            qm.SetSimpleResultFields(new string[] { "Code", "Name" });
            using (CTRecordset recordset = qm.ExecuteSimpleParameters(string.Empty))
            {
                // The loop is bounded by RecordCount and reads the current row before MoveNext
                // advances. With zero rows the combo is left with only what the XML defines.
                for (int i = 0; i < recordset.RecordCount; i++)
                {
                    var code = recordset.Fields.Item("Code").Value.ToString();
                    var name = recordset.Fields.Item("Name").Value;

                    pdcActivityCbx.ValidValues.Add(code, name);

                    recordset.MoveNext();
                }
            }
            // The combo, its item and the Items collection are released as COM objects once the
            // entries are added; the recordset is disposed separately by the using block.
            Core.DI.Tools.Memory.ReleaseComObject(new object[] { pdcActivityCbx, pdcActivityItem, items });
        }

        public class Controls
        {
        }
    }
}
