/*
 * Round-trips an item details object through a UI form. The object is written into a form built
 * from batch XML with the header and revision data sources. A second object is filled from that
 * form and saved, and a third object loads the saved record to check it. The steps must run in
 * this order, since the second object gets its data only from the form.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.API
{
    public class UIUDOBeanTests
    {
        /// <summary>
        /// The {0} placeholder takes a random suffix, so each run adds a form with a new uid. The
        /// form binds only the two item details tables as data sources.
        /// </summary>
        private const string ItemDetailsFormXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"FIDT{0}\" FormType=\"DORBEFEN_ItemDetails\" title=\"Item Details\">" +
            "<datasources><dbdatasources><action type=\"add\">" +
            "<datasource tablename=\"@DORBEFEN_OIDT\"/><datasource tablename=\"@DORBEFEN_IDT1\"/>" +
            "</action></dbdatasources></datasources>" +
            "</form></action></forms></Application>";

        [Fact]
        public void AnObjectWrittenToItsFormIsReadBackFromItAndSaved()
        {
            ApiDatabase.Prepare();
            var api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            string uid = Guid.NewGuid().ToString("N").Substring(0, 8);
            string xml = string.Format(ItemDetailsFormXml, uid);
            application.LoadBatchActions(ref xml);
            Form form = application.Forms.Item("FIDT" + uid);

            string code = "U" + uid;
            var shown = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            shown.Code = code;
            shown.Name = code;
            shown.U_ItemCode = "I" + code;
            foreach (string revision in new[] { "R1", "R2" })
            {
                shown.Revisions.Add();
                shown.Revisions.U_Code = revision;
                shown.Revisions.U_Status = RevisionStatus.Obsolete;
            }
            Assert.True((shown as UIUDOBean).LoadToFormBeforeAdd(form), shown.ErrorDescription);
            // Row 1 of the revision data source is R2, and its status is stored as the database
            // value OBS rather than the enumerator name.
            Assert.Equal("OBS", form.DataSources.DBDataSources.Item("@DORBEFEN_IDT1").GetValue("U_Status", 1));

            var read = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            (read as UIUDOBean).LoadFromForm(form);
            Assert.True(read.Add() == 0, read.ErrorDescription);

            var saved = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            Assert.True(saved.GetByKey(code) == 0, saved.ErrorDescription);
            Assert.Equal("I" + code, saved.U_ItemCode);
            Assert.Equal(2, saved.Revisions.Count);
            // Position 1 is the second revision, so R2 and its obsolete status survived the trip
            // through the form.
            saved.Revisions.SetCurrentLine(1);
            Assert.Equal("R2", saved.Revisions.U_Code);
            Assert.Equal(RevisionStatus.Obsolete, saved.Revisions.U_Status);
        }
    }
}
