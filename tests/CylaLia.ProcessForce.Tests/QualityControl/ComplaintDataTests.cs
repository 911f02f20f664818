// The complaint screen (form type DORBEFEN_Complaint, its form XML): when a complaint is loaded, the
// screen's data handler leaves only the date of the complaint's status editable, now and in the
// modes the client manages (OK, update), and the QC test field editable when a quality test is asked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    public class ComplaintDataTests
    {
        [Fact]
        public void ALoadedStartedComplaintHasOnlyItsStartDateEditable()
        {
            FreshDatabase.Make("sbo_test_qc_complaint", "QualityControl.Complaint");
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/QualityControl/Complaint/DORBEFEN_ComplaintForm.xml"))
                .Replace("uid=\"DORBEFEN_Complaint\"", "uid=\"CPD" + id + "\"");
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Item("CPD" + id);
            Gui.DBDataSource complaint = form.DataSources.DBDataSources.Item("@DORBEFEN_OCPL");
            if (complaint.Size == 0)
                complaint.InsertRecord(0);
            complaint.SetValue("U_Status", 0, "ST");
            complaint.SetValue("U_QualityTest", 0, "Y");
            complaint.SetValue("U_ComplaintType", 0, "C");

            // The client's form data event (load, after) for the complaint shown.
            var info = new Gui.BusinessObjectInfo();
            foreach (var value in new Dictionary<string, object>
            {
                { "FormUID", form.UniqueID }, { "FormTypeEx", "DORBEFEN_Complaint" }, { "EventType", Gui.BoEventTypes.et_FORM_DATA_LOAD },
                { "BeforeAction", false }, { "ActionSuccess", true }, { "Type", "DORBEFEN_Complaint" },
            })
                typeof(Gui.BusinessObjectInfo).GetProperty(value.Key).SetValue(info, value.Value);
            typeof(Gui.Application).GetMethod("RaiseFormDataEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(application, new object[] { info });

            Assert.True(form.Items.Item("StrDatTbx").Enabled);
            Assert.False(form.Items.Item("CrdDatTbx").Enabled);
            Assert.False(form.Items.Item("OnHDatTbx").Enabled);
            Assert.False(form.Items.Item("CldDatTbx").Enabled);
            Assert.True(form.Items.Item("QcTestTbx").Enabled);
            Assert.Equal(Gui.BoModeVisualBehavior.mvb_True, form.Items.Item("StrDatTbx").GetAutoManagedAttribute(Gui.BoAutoManagedAttr.ama_Editable, Gui.BoAutoFormMode.afm_Update));
            Assert.Equal(Gui.BoModeVisualBehavior.mvb_False, form.Items.Item("CrdDatTbx").GetAutoManagedAttribute(Gui.BoAutoManagedAttr.ama_Editable, Gui.BoAutoFormMode.afm_Ok));
        }
    }
}
