/*
 * Adds extra controls to the SAP Business One form of type "60150" and keeps them laid out against
 * the form's own controls. Before the form loads, a form definition from an XML file is merged
 * into it, then a label, text box, link button, second label and text box, and a label with a
 * combo box are placed in a column computed from items "163", "171", "172", "4" and "44". The same
 * layout runs again after each resize. Pressing the link opens a master data form for the code
 * typed in the text box. Each COM object taken from the form is released in finally blocks.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ApplicationObjectsEvents;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Core;
using Memory = CylaLia.Core.DI.Tools.Memory;

namespace CylaLia.ProcessForce.UI.Events.SAP.EquipmentCard
{
    [EnableEvent("60150")]
    class EquipmentCardEventHandler : ApplicationItemEvent
    {
        public EquipmentCardEventHandler(): base()
        {
        }
        /// <summary>
        /// UpdateFormEx must run before the lookups below, because the items "MiCodeLbl" through
        /// "AppTypeCmb" come from the merged XML definition and are fetched by UID right after it.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                FormUpdater.UpdateFormEx(oForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\EquipmentCard\EquipmentCardForm.xml", "EquipmentCard");
                Items items = oForm.Items;

                Item miTypeStatic = items.Item("163");
                Item bpTypeStatic = items.Item("171");
                Item miCodeStatic = items.Item("164");
                Item bpCodeStatic = items.Item("172");

                Item miTypeValidValues = items.Item("4");
                Item bpTypeValidValues = items.Item("44");

                Item miCodeLbl = items.Item("MiCodeLbl");
                Item miCodeLnk = items.Item("MiCodeLnk");
                Item miCodeTbx = items.Item("MiCodeTbx");

                Item miNameLbl = items.Item("MiNameLbl");
                Item miNameTbx = items.Item("MiNameTbx");


                Item appTypeLbl = items.Item("AppTypeLbl");
                Item appTypeCmb = items.Item("AppTypeCmb");

                // The inner try keeps every fetched item under one finally, so item references are
                // released even when a property read or write throws. The outer finally then
                // releases the form.
                try
                {
                    // The offset is how far "163" sits to the right of "4". Adding it again to
                    // "163"'s Left places the new column that same distance further right. For
                    // example, Left values of 300 and 180 give an offset of 120 and a new left of
                    // 420. The same rule applied to "171" and "44" gives the left edge for the new
                    // fields.
                    int miLeftOffset = miTypeStatic.Left - miTypeValidValues.Left;
                    int bpLeftOffset = bpTypeStatic.Left - bpTypeValidValues.Left;

                    // Labels copy the size of "163" and input fields copy the size of "44", so the
                    // new controls match the existing ones.
                    int statictWidth = miTypeStatic.Width;
                    int validvaluesWidth = bpTypeValidValues.Width;

                    int height = miTypeStatic.Height;
                    int validvaluesHeight = bpTypeValidValues.Height;

                    int maCodeLeft = miTypeStatic.Left + miLeftOffset;
                    int maValidValuesLeft = bpTypeStatic.Left + bpLeftOffset;
                    // Rows are taken from the tops of "171" and "172": the first new row aligns
                    // with "171" and the second with "172". The third row adds the gap between
                    // them once more, so tops of 50 and 65 give a third row at 80.
                    int bpValidValuesTop = bpTypeStatic.Top;
                    int offset = bpCodeStatic.Top;
                    int toOffset = offset + (offset - bpValidValuesTop);
                    miCodeLbl.Left = maCodeLeft;
                    miCodeLbl.Top = bpValidValuesTop;
                    miCodeLbl.Width = statictWidth;
                    miCodeLbl.Height = height;

                    miCodeTbx.Left = maValidValuesLeft;
                    miCodeTbx.Top = bpValidValuesTop;
                    miCodeTbx.Width = validvaluesWidth;
                    miCodeTbx.Height = validvaluesHeight;

                    // The link button has a fixed 13 by 14 size and is placed 17 units left of the
                    // code text box and 1 unit higher. It therefore overlaps the column of the
                    // field labels rather than the text box.
                    miCodeLnk.Left = maValidValuesLeft - 17;
                    miCodeLnk.Top = bpValidValuesTop - 1;
                    miCodeLnk.Width = 13;
                    miCodeLnk.Height = 14;

                    miNameLbl.Left = maCodeLeft;
                    miNameLbl.Top = offset;
                    miNameLbl.Width = statictWidth;
                    miNameLbl.Height = height;

                    miNameTbx.Left = maValidValuesLeft;
                    miNameTbx.Top = offset;
                    miNameTbx.Width = validvaluesWidth;
                    miNameTbx.Height = validvaluesHeight;

                    appTypeLbl.Left = maCodeLeft;
                    appTypeLbl.Top = toOffset;
                    appTypeLbl.Width = statictWidth;
                    appTypeLbl.Height = height;

                    appTypeCmb.Left = maValidValuesLeft;
                    appTypeCmb.Top = toOffset;
                    appTypeCmb.Width = validvaluesWidth;
                    appTypeCmb.Height = validvaluesHeight;
                }
                finally
                {
                    // Items are released in the reverse of the order they were fetched, and the
                    // Items collection is released after every Item taken from it.
                    Memory.ReleaseComObject(appTypeCmb); Memory.ReleaseComObject(appTypeLbl);

                    Memory.ReleaseComObject(miNameTbx); Memory.ReleaseComObject(miNameLbl);

                    Memory.ReleaseComObject(miCodeLnk); Memory.ReleaseComObject(miCodeTbx); Memory.ReleaseComObject(miCodeLbl);

                    Memory.ReleaseComObject(bpTypeValidValues); Memory.ReleaseComObject(miTypeValidValues);

                    Memory.ReleaseComObject(bpCodeStatic); Memory.ReleaseComObject(miCodeStatic); Memory.ReleaseComObject(bpTypeStatic); Memory.ReleaseComObject(miTypeStatic);

                    Memory.ReleaseComObject(items);
                }
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }
        /// <summary>
        /// Only a press on "MiCodeLnk" does anything; any other item press just releases the form.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "MiCodeLnk")
                {
                    // These three objects are fetched only when the link was pressed, and each is
                    // released in the finally below.
                    Items items = oForm.Items;
                    Item miCodeTbx = items.Item("MiCodeTbx");
                    EditText miCodeEditText = miCodeTbx.Specific as EditText;
                    try
                    {
                        string mapCode = miCodeEditText.Value;

                        // With an empty or null code nothing is opened. The return still passes
                        // through both finally blocks, so the COM objects are released.
                        if (string.IsNullOrEmpty(mapCode))
                            return;

                        // The code from the text box is passed as the key of the master data form
                        // opened with object type MainItem.
                        FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", mapCode, ObjectTypes.MainItem, false);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(miCodeEditText);
                        Memory.ReleaseComObject(miCodeTbx);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }
        /// <summary>
        /// Recomputes the load-time layout from the current positions of the reference items after
        /// the form is resized. The arithmetic is the same as in OnFormLoadBefore, so any change to
        /// the layout has to be made in both methods. The outer catch swallows every exception, so
        /// a missing item or a failed property write leaves the controls where they were, with
        /// nothing reported to the user.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The form is fetched inside the outer try, so an exception while reading
                // CurrentForm is also swallowed.
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    Items items = oForm.Items;

                    Item miTypeStatic = items.Item("163");
                    Item bpTypeStatic = items.Item("171");
                    Item miCodeStatic = items.Item("164");
                    Item bpCodeStatic = items.Item("172");

                    Item miTypeValidValues = items.Item("4");
                    Item bpTypeValidValues = items.Item("44");

                    Item miCodeLbl = items.Item("MiCodeLbl");
                    Item miCodeLnk = items.Item("MiCodeLnk");
                    Item miCodeTbx = items.Item("MiCodeTbx");

                    Item miNameLbl = items.Item("MiNameLbl");
                    Item miNameTbx = items.Item("MiNameTbx");


                    Item appTypeLbl = items.Item("AppTypeLbl");
                    Item appTypeCmb = items.Item("AppTypeCmb");

                    try
                    {
                        int miLeftOffset = miTypeStatic.Left - miTypeValidValues.Left;
                        int bpLeftOffset = bpTypeStatic.Left - bpTypeValidValues.Left;

                        int statictWidth = miTypeStatic.Width;
                        int validvaluesWidth = bpTypeValidValues.Width;

                        int height = miTypeStatic.Height;
                        int validvaluesHeight = bpTypeValidValues.Height;

                        int maCodeLeft = miTypeStatic.Left + miLeftOffset;
                        int maValidValuesLeft = bpTypeStatic.Left + bpLeftOffset;
                        int bpValidValuesTop = bpTypeStatic.Top;
                        int offset = bpCodeStatic.Top;
                        // The third row sits one row step below "172", with the step measured as
                        // the distance from "171" to "172".
                        int toOffset = offset + (offset - bpValidValuesTop);
                        miCodeLbl.Left = maCodeLeft;
                        miCodeLbl.Top = bpValidValuesTop;
                        miCodeLbl.Width = statictWidth;
                        miCodeLbl.Height = height;

                        miCodeTbx.Left = maValidValuesLeft;
                        miCodeTbx.Top = bpValidValuesTop;
                        miCodeTbx.Width = validvaluesWidth;
                        miCodeTbx.Height = validvaluesHeight;

                        miCodeLnk.Left = maValidValuesLeft - 17;
                        miCodeLnk.Top = bpValidValuesTop - 1;
                        miCodeLnk.Width = 13;
                        miCodeLnk.Height = 14;

                        miNameLbl.Left = maCodeLeft;
                        miNameLbl.Top = offset;
                        miNameLbl.Width = statictWidth;
                        miNameLbl.Height = height;

                        miNameTbx.Left = maValidValuesLeft;
                        miNameTbx.Top = offset;
                        miNameTbx.Width = validvaluesWidth;
                        miNameTbx.Height = validvaluesHeight;

                        appTypeLbl.Left = maCodeLeft;
                        appTypeLbl.Top = toOffset;
                        appTypeLbl.Width = statictWidth;
                        appTypeLbl.Height = height;

                        appTypeCmb.Left = maValidValuesLeft;
                        appTypeCmb.Top = toOffset;
                        appTypeCmb.Width = validvaluesWidth;
                        appTypeCmb.Height = validvaluesHeight;
                    }
                    finally
                    {
                        // Release order matches the load handler: the added controls first, then
                        // the reference items, then the collection.
                        Memory.ReleaseComObject(appTypeCmb); Memory.ReleaseComObject(appTypeLbl);

                        Memory.ReleaseComObject(miNameTbx); Memory.ReleaseComObject(miNameLbl);

                        Memory.ReleaseComObject(miCodeLnk); Memory.ReleaseComObject(miCodeTbx); Memory.ReleaseComObject(miCodeLbl);

                        Memory.ReleaseComObject(bpTypeValidValues); Memory.ReleaseComObject(miTypeValidValues);

                        Memory.ReleaseComObject(bpCodeStatic); Memory.ReleaseComObject(miCodeStatic); Memory.ReleaseComObject(bpTypeStatic); Memory.ReleaseComObject(miTypeStatic);

                        Memory.ReleaseComObject(items);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(oForm);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns true only when the event's form type string is exactly "60150"; events from any
        /// other form type are declined here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool toReturn = itemEvent.FormTypeEx == "60150";
            return toReturn;
        }
    }
}
