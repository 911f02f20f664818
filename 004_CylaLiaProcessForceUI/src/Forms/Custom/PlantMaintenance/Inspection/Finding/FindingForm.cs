/*
 * Opens the inspection finding form, which the LoadForm attribute binds to an XML layout, a menu
 * key equal to its CodeID and two required licence types. InitializeForm reads one list of entries
 * through FindingManager. It feeds that list to two loads, header data first and then all child
 * data, and then appends a blank header row. The form stays frozen throughout, and finally makes
 * it visible and unfrozen even if a load throws. The nested classes declare no members: two
 * groupings sit under Controls and four data-table groupings under DataSources.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    [LoadForm(CodeID: "DORBEFEN_InsFind", XmlName: "UI/Forms/Custom/PlantMaintenance/Inspection/Finding/FindingForm.xml", MenuKey: new string[1] {
      "DORBEFEN_InsFind"
    }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.Standard)]
    internal class FindingForm : AbstractFormInitializer
    {
        public FindingForm(Application application)
          : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                List<FindingEntry> dataSource = FindingManager.GetDatabaseData();
                // The same list goes to both loads, so the database is read only once per
                // initialization.
                FindingManager.LoadHeaderData(form, dataSource);
                FindingManager.LoadAllChildData(form, dataSource);
                // Only a blank header row is added here. No empty child row is created.
                FindingManager.AddEmptyHeaderRow(form);
            }
            catch (Exception ex)
            {
                // The failure is registered and displayed instead of propagating, and the finally
                // block still shows the form.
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
            internal class Header
            {
                internal class Columns
                {
                }
            }

            internal class Classes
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
                internal class Header
                {
                    internal class Columns
                    {
                    }
                }

                internal class Classes
                {
                    internal class Columns
                    {
                    }
                }

                /// <summary>
                /// A separate grouping from Classes, with its own empty Columns class.
                /// </summary>
                internal class AllClasses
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
