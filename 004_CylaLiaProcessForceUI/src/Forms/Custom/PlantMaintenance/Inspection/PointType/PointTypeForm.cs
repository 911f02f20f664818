/*
 * Opens the inspection point type form, which the LoadForm attribute binds to an XML layout, a
 * menu key equal to its CodeID and two required licence types. InitializeForm freezes the form,
 * obtains entries once from PointTypeManager, writes them to the form and appends a blank row. In
 * finally it shows and unfreezes the form regardless of errors. The nested classes contain no
 * members and serve only as nested name groupings.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.PointType
{
    [LoadForm(CodeID: "DORBEFEN_InsPntType", XmlName: "UI/Forms/Custom/PlantMaintenance/Inspection/PointType/PointTypeForm.xml", MenuKey: new string[1] {
      "DORBEFEN_InsPntType"
    }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.Standard)]
    internal class PointTypeForm : AbstractFormInitializer
    {
        public PointTypeForm(Application application)
          : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing first keeps the form from repainting during the load. The finally block
                // undoes it even on failure.
                form.Freeze(true);
                List<PointTypeEntry> dataSource = PointTypeManager.GetDatabaseData();
                PointTypeManager.LoadData(form, dataSource);
                // Comes after LoadData, so the blank row is added once the stored entries are in
                // place.
                PointTypeManager.AddEmptyRow(form);
            }
            catch (Exception ex)
            {
                // Caught here and reported, so initialization never throws and the form is still
                // displayed.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            internal class Data
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }

            internal class DataTables
            {
                internal class Data
                {
                    internal class Columns
                    {
                    }
                }

                internal class DeletedData
                {
                    internal class Columns
                    {
                    }
                }
            }
        }

        internal class ChooseFromLists
        {
        }

        internal class ContextMenu
        {
        }
    }
}
