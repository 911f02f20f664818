/*
 * Handles a press on a link arrow in one of five child-line matrices of the maintainable item form
 * and opens the form behind that cell. The outer switch picks the matrix by item ID and the inner
 * switch picks the column. Every handled cell follows the same steps: build an empty maintainable
 * item document, fill it from the open form, move the matching child collection to the pressed
 * row, and read one field. If that field is empty, nothing opens; otherwise a form opens. Some
 * cases open a master data or document form keyed by the value, while others dispatch a form by
 * its ID without passing the value. The form object taken from the event is released in a finally
 * block on every path.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using Application = System.Windows.Forms.Application;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    partial class MaintainableItemEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs in the before phase of a matrix link press. FormUID is not read; the form comes
        /// from itemEvent.CurrentForm. If the matrix ID or column ID matches no case below, both
        /// switches fall through, nothing opens, and the only work done is releasing the form in
        /// the finally block.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is fetched before the try so that the finally block always holds the
            // reference it must release. Every case below loads its data from this one form object
            // rather than fetching the form again.
            var form = itemEvent.CurrentForm;
            // The try has no catch. An exception thrown while loading the document or opening a
            // target form still reaches the caller, but only after the finally block has released
            // the form reference.
            try
            {
                // The matrix item ID selects which child collection of the document is read. MIT1
                // maps to EffectiveMeters, MIT4 to Points, MIT5 to Aspects, MIT6 to AspectPoints
                // and MIT7 to Conditions. Column IDs are only unique within one matrix, so the
                // same column name can lead to different collections.
                switch (itemEvent.ItemUID)
                {
                    // Effective meters matrix. Each column case positions EffectiveMeters on the
                    // pressed row and reads one of its U_ fields.
                    case ("DORBEFEN_MIT1"):
                        {
                            // Only four columns of this matrix react to a link press. A press in
                            // any other column leaves this inner switch without action.
                            switch (itemEvent.ColUID)
                            {
                                // The type column opens a lookup form only when the row already
                                // has a type value.
                                case ("EmType"):
                                    {
                                        // A new document with an empty key is created for each
                                        // press. It carries no data until LoadFromForm fills it
                                        // from the form, so every press reads the values the form
                                        // holds at that moment.
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        // Loading must come before SetCurrentLine. Otherwise the
                                        // collection would have no lines from this form to
                                        // position on.
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.EffectiveMeters.SetCurrentLine(itemEvent.Row - 1);

                                        // An empty or null type means there is no linked record to
                                        // show, so the press does nothing.
                                        if (!string.IsNullOrEmpty(maintenanceItem.EffectiveMeters.U_EMType))
                                        {
                                            // Opens the type form by its form ID alone. The type
                                            // value on the row is checked but not handed to the
                                            // form.
                                            FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
                                        }
                                        // Every case ends in break because C# does not allow
                                        // falling through from one non-empty case into the next.
                                        break;
                                    }
                                // The physical code refers to a record of the same object type as
                                // the current form, so a second maintainable item form is opened
                                // for it.
                                case ("PhsMICode"):
                                    {
                                        // This repeats the create, load and position steps. Each
                                        // case is its own braced block, which is why every case
                                        // can declare a variable with the same name.
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.EffectiveMeters.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.EffectiveMeters.U_PhysicalMICode))
                                        {
                                            // Opens a master data form by form ID and passes the
                                            // code as the record key, with the maintainable item
                                            // object type telling the opener what kind of record
                                            // to load.
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", maintenanceItem.EffectiveMeters.U_PhysicalMICode, ObjectTypes.MaintainableItem);
                                        }
                                        break;
                                    }
                                // The reading document column links to a meter reading document
                                // rather than to master data.
                                case ("ReadDocNo"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.EffectiveMeters.SetCurrentLine(itemEvent.Row - 1);

                                        // "0" is treated the same as empty. For example, "" or "0"
                                        // opens nothing, while "15" opens reading 15. Only this
                                        // column and the maintenance order column apply the "0"
                                        // check.
                                        if (!string.IsNullOrEmpty(maintenanceItem.EffectiveMeters.U_ReadingDocNo) && maintenanceItem.EffectiveMeters.U_ReadingDocNo != "0")
                                        {
                                            // Uses OpenDocumentForm instead of OpenMasterDataForm,
                                            // because the key is a document number of the meter
                                            // reading object type.
                                            FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", maintenanceItem.EffectiveMeters.U_ReadingDocNo, ObjectTypes.MaintenanceMeterReading);
                                        }
                                        break;
                                    }
                                // The maintenance order column follows the same rules as the
                                // reading column, with a different target form and object type.
                                case ("MainOrdNo"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.EffectiveMeters.SetCurrentLine(itemEvent.Row - 1);

                                        // The same rule applies here: a row whose order number is
                                        // empty or "0" has no order to open.
                                        if (!string.IsNullOrEmpty(maintenanceItem.EffectiveMeters.U_MaintenanceOrder) && maintenanceItem.EffectiveMeters.U_MaintenanceOrder != "0")
                                        {
                                            // Opens the maintenance order document keyed by the
                                            // order number found on the selected effective meter
                                            // line.
                                            FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", maintenanceItem.EffectiveMeters.U_MaintenanceOrder, ObjectTypes.MaintenanceOrder);
                                        }
                                        break;
                                    }
                            }
                            // Ends the effective meters case after the inner switch, whether or
                            // not any column matched.
                            break;
                        }
                    // Points matrix. Every case here positions the Points collection, not
                    // EffectiveMeters.
                    case ("DORBEFEN_MIT4"):
                        {
                            switch (itemEvent.ColUID)
                            {
                                case ("PointType"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Points.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Points.U_PointType))
                                        {
                                            // The point type lookup form is dispatched by ID only,
                                            // just as the other dispatch branches do.
                                            FormDispatcher.Dispatch("DORBEFEN_InsPntType").LoadForm();
                                        }
                                        break;
                                    }
                                // The class column opens the generic class form. Several columns
                                // in different matrices open this same form ID.
                                case ("PointClass"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Points.SetCurrentLine(itemEvent.Row - 1);

                                        // U_ClassCode is the field tested for this column. The
                                        // form opened below does not receive it.
                                        if (!string.IsNullOrEmpty(maintenanceItem.Points.U_ClassCode))
                                        {
                                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                        }
                                        break;
                                    }

                                // This column links to an MES inspection point master data record.
                                case ("MESIPCode"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Points.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Points.U_MESIPCode))
                                        {
                                            // Opens the inspection point form keyed by the row's
                                            // MES code, with the MES inspection point object type.
                                            FormOpener.OpenMasterDataForm("MESInspectionPoint", maintenanceItem.Points.U_MESIPCode, ObjectTypes.MESInspectionPoint);
                                        }
                                        break;
                                    }
                                // The linked item column opens another maintainable item, using
                                // the same target form ID as the physical code column of the
                                // meters matrix.
                                case ("LinkedMI"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Points.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Points.U_LinkedMICode))
                                        {
                                            // The key is U_LinkedMICode from the selected point
                                            // line, not the code of the item currently on the
                                            // form.
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", maintenanceItem.Points.U_LinkedMICode, ObjectTypes.MaintainableItem);
                                        }
                                        break;
                                    }

                                // The linked item class column uses the shared class form, like
                                // the point class column above.
                                case ("LinkMIClas"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Points.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Points.U_LinkedMIClassCode))
                                        {
                                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                        }
                                        break;
                                    }

                                // The linked item category column dispatches a category form when
                                // the row has a category.
                                case ("LinkMICat"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Points.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Points.U_LinkedMICategory))
                                        {
                                            FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm();
                                        }
                                        break;
                                    }

                            }
                            // Ends the points case. Unmatched columns of this matrix reach this
                            // break without doing anything.
                            break;
                        }
                    // Aspects matrix. Every case here positions the Aspects collection. Several
                    // column IDs also appear in the aspect points matrix below, where they read
                    // AspectPoints instead.
                    case ("DORBEFEN_MIT5"):
                        {
                            switch (itemEvent.ColUID)
                            {
                                // The aspect column opens the aspect lookup form when the row has
                                // an aspect.
                                case ("Aspect"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        // Aspects is positioned using the same Row - 1 rule as the
                                        // other collections.
                                        maintenanceItem.Aspects.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Aspects.U_Aspect))
                                        {
                                            FormDispatcher.Dispatch("DORBEFEN_InsAspect").LoadForm();
                                        }
                                        break;
                                    }
                                // The aspect class column opens the shared class form.
                                case ("AspClass"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Aspects.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Aspects.U_AspectClassCode))
                                        {
                                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                        }
                                        break;
                                    }

                                // The method column dispatches the method lookup form by ID when
                                // the row has a method code.
                                case ("AspMethod"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Aspects.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Aspects.U_MethodCode))
                                        {
                                            FormDispatcher.Dispatch("DORBEFEN_InsMethod").LoadForm();
                                        }
                                        break;
                                    }
                                // The method class column opens the shared class form. It tests
                                // U_MethodClassCode, not U_MethodCode.
                                case ("AspMetClas"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Aspects.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Aspects.U_MethodClassCode))
                                        {
                                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                        }
                                        break;
                                    }

                                // The unit of measure column tests U_Uom and dispatches the same
                                // form ID used by the class columns.
                                case ("AspUoM"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Aspects.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Aspects.U_Uom))
                                        {
                                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                        }
                                        break;
                                    }

                                // The six columns from here on hold minimum and maximum work order
                                // templates for the standard, preventive and extreme levels. All
                                // six open the same template master data form keyed by the cell
                                // value and differ only in which U_ property they read.
                                case ("AspMinSWO"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Aspects.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Aspects.U_MinStdWO))
                                        {
                                            // Opens the maintenance order template form with the
                                            // row's minimum standard template code as its key.
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintenanceItem.Aspects.U_MinStdWO, ObjectTypes.MaintenanceOrderTemplate);
                                        }
                                        break;
                                    }
                                case ("AspMaxSWO"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Aspects.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Aspects.U_MaxStdWO))
                                        {
                                            // Same target as the minimum standard case, keyed by
                                            // U_MaxStdWO.
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintenanceItem.Aspects.U_MaxStdWO, ObjectTypes.MaintenanceOrderTemplate);
                                        }
                                        break;
                                    }
                                // These template columns apply no "0" check, so any non-empty
                                // value, including "0", is passed to the opener.
                                case ("AspMinPWO"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Aspects.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Aspects.U_MinPrevWO))
                                        {
                                            // Opens the template named by the minimum preventive
                                            // field of the selected aspect line.
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintenanceItem.Aspects.U_MinPrevWO, ObjectTypes.MaintenanceOrderTemplate);
                                        }

                                        break;
                                    }

                                case ("AspMaxPWO"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Aspects.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Aspects.U_MaxPrevWO))
                                        {
                                            // Opens the template named by the maximum preventive
                                            // field.
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintenanceItem.Aspects.U_MaxPrevWO, ObjectTypes.MaintenanceOrderTemplate);
                                        }

                                        break;
                                    }

                                case ("AspMinExWO"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Aspects.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Aspects.U_MinExtremeWO))
                                        {
                                            // Opens the template named by the minimum extreme
                                            // field.
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintenanceItem.Aspects.U_MinExtremeWO, ObjectTypes.MaintenanceOrderTemplate);
                                        }
                                        break;
                                    }
                                case ("AspMaxExWO"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Aspects.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Aspects.U_MaxExtremeWO))
                                        {
                                            // Opens the template named by the maximum extreme
                                            // field, the last of the six template columns.
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintenanceItem.Aspects.U_MaxExtremeWO, ObjectTypes.MaintenanceOrderTemplate);
                                        }

                                        break;
                                    }

                            }
                            // Ends the aspects case after its inner switch.
                            break;
                        }
                    // Aspect points matrix. Its column IDs overlap with the aspects matrix, but
                    // every case here reads AspectPoints. Pressing Aspect in MIT5 and in MIT6
                    // tests fields of different collections.
                    case ("DORBEFEN_MIT6"):
                        {
                            switch (itemEvent.ColUID)
                            {
                                case ("Aspect"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        // AspectPoints is positioned using the same one-less index
                                        // rule.
                                        maintenanceItem.AspectPoints.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.AspectPoints.U_Aspect))
                                        {
                                            // Opens the same aspect lookup form as the aspects
                                            // matrix does.
                                            FormDispatcher.Dispatch("DORBEFEN_InsAspect").LoadForm();
                                        }
                                        break;
                                    }

                                case ("PointType"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.AspectPoints.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.AspectPoints.U_PointType))
                                        {
                                            // Opens the point type form, as the points matrix does
                                            // for its own PointType column.
                                            FormDispatcher.Dispatch("DORBEFEN_InsPntType").LoadForm();
                                        }
                                        break;
                                    }

                                // This column links to an MES inspection point, like MESIPCode in
                                // the points matrix, but it reads U_MESRWID.
                                case ("MESRWID"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.AspectPoints.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.AspectPoints.U_MESRWID))
                                        {
                                            // Opens the inspection point master data form keyed by
                                            // U_MESRWID.
                                            FormOpener.OpenMasterDataForm("MESInspectionPoint", maintenanceItem.AspectPoints.U_MESRWID, ObjectTypes.MESInspectionPoint);
                                        }
                                        break;
                                    }

                                case ("AspMethod"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.AspectPoints.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.AspectPoints.U_MethodCode))
                                        {
                                            // Dispatches the method form by ID when the aspect
                                            // point line has a method code.
                                            FormDispatcher.Dispatch("DORBEFEN_InsMethod").LoadForm();
                                        }
                                        break;
                                    }

                                case ("AspUoM"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.AspectPoints.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.AspectPoints.U_Uom))
                                        {
                                            // The unit column dispatches the same form ID as its
                                            // counterpart in the aspects matrix.
                                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                        }
                                        break;
                                    }

                                // The six template columns repeat the aspects matrix logic against
                                // AspectPoints. Each opens the template form keyed by its own min
                                // or max field.
                                case ("AspMinSWO"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.AspectPoints.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.AspectPoints.U_MinStdWO))
                                        {
                                            // The minimum standard template from the selected
                                            // aspect point line is the key.
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintenanceItem.AspectPoints.U_MinStdWO, ObjectTypes.MaintenanceOrderTemplate);
                                        }
                                        break;
                                    }
                                case ("AspMaxSWO"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.AspectPoints.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.AspectPoints.U_MaxStdWO))
                                        {
                                            // The maximum standard template is the key.
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintenanceItem.AspectPoints.U_MaxStdWO, ObjectTypes.MaintenanceOrderTemplate);
                                        }
                                        break;
                                    }
                                case ("AspMinPWO"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.AspectPoints.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.AspectPoints.U_MinPrevWO))
                                        {
                                            // The minimum preventive template is the key.
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintenanceItem.AspectPoints.U_MinPrevWO, ObjectTypes.MaintenanceOrderTemplate);
                                        }

                                        break;
                                    }
                                case ("AspMaxPWO"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.AspectPoints.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.AspectPoints.U_MaxPrevWO))
                                        {
                                            // The maximum preventive template is the key.
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintenanceItem.AspectPoints.U_MaxPrevWO, ObjectTypes.MaintenanceOrderTemplate);
                                        }

                                        break;
                                    }
                                case ("AspMinExWO"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.AspectPoints.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.AspectPoints.U_MinExtremeWO))
                                        {
                                            // The minimum extreme template is the key.
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintenanceItem.AspectPoints.U_MinExtremeWO, ObjectTypes.MaintenanceOrderTemplate);
                                        }

                                        break;
                                    }
                                case ("AspMaxExWO"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.AspectPoints.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.AspectPoints.U_MaxExtremeWO))
                                        {
                                            // The maximum extreme template is the key.
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintenanceItem.AspectPoints.U_MaxExtremeWO, ObjectTypes.MaintenanceOrderTemplate);
                                        }

                                        break;
                                    }
                            }
                            // Ends the aspect points case after its inner switch.
                            break;
                        }
                    // Conditions matrix. Every case positions the Conditions collection. Its point
                    // type column is named CondPtType rather than PointType.
                    case ("DORBEFEN_MIT7"):
                        {
                            switch (itemEvent.ColUID)
                            {
                                case ("CondPtType"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Conditions.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Conditions.U_PointType))
                                        {
                                            // The condition point type opens the same point type
                                            // form as the points and aspect points matrices.
                                            FormDispatcher.Dispatch("DORBEFEN_InsPntType").LoadForm();
                                        }
                                        break;
                                    }
                                case ("Aspect"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Conditions.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Conditions.U_Aspect))
                                        {
                                            // The aspect on a condition line opens the shared
                                            // aspect lookup form.
                                            FormDispatcher.Dispatch("DORBEFEN_InsAspect").LoadForm();
                                        }
                                        break;
                                    }
                                case ("Condition"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Conditions.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Conditions.U_Condition))
                                        {
                                            // The condition column dispatches the condition lookup
                                            // form by ID when the line has a condition value.
                                            FormDispatcher.Dispatch("DORBEFEN_InsCond").LoadForm();
                                        }
                                        break;
                                    }
                                case ("CondClass"):
                                    {
                                        IMaintainableItem maintenanceItem = (IMaintainableItem)UdoFactoryClass.CreateDocument((""), ObjectTypes.MaintainableItem);
                                        maintenanceItem.LoadFromForm(form);
                                        maintenanceItem.Conditions.SetCurrentLine(itemEvent.Row - 1);

                                        if (!string.IsNullOrEmpty(maintenanceItem.Conditions.U_ConditionClass))
                                        {
                                            // The condition class opens the shared class form,
                                            // tested on U_ConditionClass.
                                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                        }
                                        break;
                                    }
                            }
                            // Ends the conditions case. A matrix ID that is not one of the five
                            // listed leaves the outer switch without action.
                            break;
                        }
                }
            }
            finally
            {
                // Passes the form taken from the event to the memory helper for release. This runs
                // after every case, after an unmatched ID, and after an exception, so the form is
                // released on every path.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

    }
}
