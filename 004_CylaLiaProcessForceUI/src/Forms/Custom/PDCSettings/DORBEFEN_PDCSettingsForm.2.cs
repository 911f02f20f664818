/*
 * Prepares the PDC settings form. It fills the activity type combo from OCLT, sets a group of
 * combos to show descriptions only, attaches the PDC settings user fields, refreshes the form
 * resizer, and then starts a thread that grows the form to at least its original XML size. Errors
 * in the combo setup are silently ignored, while the later steps run outside that try.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI.Forms;
using RequiredLicenceType = CylaLia.Core2.RequiredLicenceType;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI;
using System.Threading;
using System;
using CylaLia.ProcessForce.API.Documents.WCBookingSettings;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PDCSettings
{
    [LoadForm("UI/Forms/Custom/PDCSettings/DORBEFEN_PDCSettingsForm.xml", "DORBEFEN_PDCSettings",
        RequiredLicenceType.PlantDataCapture, RequiredLicenceType.ProBasisModule)]
    class DORBEFEN_PDCSettingsForm : AbstractFormInitializer
    {
        public DORBEFEN_PDCSettingsForm(Application application)
          : base(application)
        {
        }

        #region Form Initialization

        public override void InitializeForm(Form form)
        {
            try
            {
                // SetActivityTypes shares the try with the loop below, so if it throws, none of
                // the combos get their expand type set.
                SetActivityTypes(form);

                // Each listed item must exist and be a combo box; the first one that fails ends
                // the loop and leaves the remaining ones unchanged.
                foreach (var itemUId in new[] { "themeCbx", "colorCbx", "langCbx", "dftSchCbx", "autLftCbx", "activCbx", "actTypCbx", "rcpMode", "issMode", "ranWegCbx" })
                {
                    SAPbouiCOM.Item item = form.Items.Item(itemUId);
                    ComboBox cbx = item.Specific as ComboBox;
                    cbx.ExpandType = BoExpandType.et_DescriptionOnly;
                }
            }
            catch (Exception)
            {
            }
            UDFInitializator.InitializeUserFields((CylaLia.ProcessForce.API.Core.IUDOBean)(Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PDCSettingsUDO) as API.Documents.PDCSettings.IPDCSettings), ref form);
            (CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(this.FormTypeEx) as CylaLia.Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

            // After a 10 ms pause the form is frozen, resized to the larger of its current and
            // original XML size on each axis, and unfrozen; exceptions in the thread are
            // swallowed.
            Thread t = new Thread(() =>
            {
                try
                {
                    Thread.Sleep(10);
                    form.Freeze(true);
                    var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                    var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                    form.Resize(Width: width, Height: height);
                    form.Freeze(false);
                }
                catch { }
            });
            t.Start();
        }

        public class Controls
        {

        }
        #endregion Form Initialization

        /// <summary>
        /// Adds one valid value per OCLT row, with Code as the value and Name as the description;
        /// with no rows, the combo gets no values from here.
        /// </summary>
        private void SetActivityTypes(Form form)
        {
            var frms = form.Items;
            var item = frms.Item("actTypCbx");
            var cb = item.Specific as ComboBox;
            QueryManager qr = new QueryManager();
            qr.SimpleTableName = "OCLT";
            qr.SetSimpleResultFields("Code", "Name");
            using (CTRecordset rs = qr.ExecuteSimpleParameters(string.Empty))
            {
                // Loops RecordCount times, reading the current row before MoveNext advances to the
                // next one.
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    cb.ValidValues.Add(rs.Fields.Item("Code").Value.ToString(), rs.Fields.Item("Name").Value);
                    rs.MoveNext();
                }
            }
            // The combo, item and item collection COM references are released once filling is
            // done.
            Memory.ReleaseComObject(cb, item, frms);
        }
    }
}
