/*
 * Prepares the Substitute form as it loads. It creates a Substitute document object and hands it
 * to UDFInitializator to set up user fields on the form. It then refreshes the resizer of the
 * item-event handler registered for this form type. Finally, it makes the form visible in a
 * finally block, so the form appears even if a step throws. The nested Controls, DataSources,
 * ChooseFromLists and ContextMenus classes, each split over partial declarations, only group
 * further empty classes and hold nothing beyond parameterless constructors.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Substitute
{
    /// <summary>
    /// Binds this initializer to the layout file and to form type DORBEFEN_Substitute, and requires
    /// a ProcessForce licence.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm("UI/Forms/Custom/Substitute/SubstituteForm.xml", new string[1]
    {
      "DORBEFEN_Substitute"
    }, CylaLia.Core.UI.Attributes.RequiredLicenceType.ProcessForce)]
    public class SubstituteForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public SubstituteForm(Application application)
          : base(application)
        {
        }

        // Order matters here: the document must exist before its user fields are initialized, and
        // the resizer update comes last, so it sees the form as the field initialization left it.
        public override void InitializeForm(Form form)
        {
            try
            {
                ISubstitute document = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                // The form is passed by ref, so InitializeUserFields can replace the reference
                // that the resizer call and the finally block then use. The next line looks up the
                // event registered for FormType. If that event is not an ApplicationItemEvent, the
                // as-cast yields null and the call throws, and the finally block still shows the
                // form.
                UDFInitializator.InitializeUserFields(document, ref form);
                ((CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(this.FormType) as CylaLia.Core.UI.Events.ApplicationItemEvent).formresizer).UpdateFromOnLoad(form);

            }
            finally
            {
                // Set in finally, so the form becomes visible on every path out of the try.
                form.VisibleEx = true;
            }
        }


        public partial class Controls
        {
            /// <summary>
            /// C# merges every partial Controls declaration in this file into one class, so the
            /// Revisions, BomConfigurations and Data types below all nest inside it.
            /// </summary>
            public Controls()
            {
            }
        }

        public partial class DataSources
        {
            public DataSources()
            {
            }
        }

        public partial class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        internal partial class ContextMenus
        {
            public ContextMenus()
            {
            }
        }

        public partial class Controls
        {
            internal partial class Revisions
            {
                public Revisions()
                {
                }
            }

            internal partial class BomConfigurations
            {
                public BomConfigurations()
                {
                }
            }

            internal partial class Data
            {
                public Data()
                {
                }
            }
        }

        public partial class DataSources
        {
            internal partial class UserDataSources
            {
                public UserDataSources()
                {
                }
            }

            internal partial class DataTables
            {
                public DataTables()
                {
                }
            }
        }

        public partial class ChooseFromLists
        {
            /// <summary>
            /// These Header, Revisions and BomConfigurations types are distinct from the like-named
            /// types under Controls, DataSources and ContextMenus, because each is nested in a
            /// different outer class.
            /// </summary>
            internal class Header
            {
                public Header()
                {
                }
            }

            internal class Revisions
            {
                public Revisions()
                {
                }
            }

            internal class BomConfigurations
            {
                public BomConfigurations()
                {
                }
            }
        }

        internal partial class ContextMenus
        {
            internal class Revisions
            {
                public Revisions()
                {
                }
            }

            internal class BomConfigurations
            {
                public BomConfigurations()
                {
                }
            }
        }

        public partial class Controls
        {
            internal partial class Revisions
            {
                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }

            internal partial class BomConfigurations
            {
                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }

            internal partial class Data
            {
                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
        }

        public partial class DataSources
        {
            internal partial class UserDataSources
            {
                /// <summary>
                /// This Header is again its own type, separate from ChooseFromLists.Header, because
                /// it nests under UserDataSources.
                /// </summary>
                internal class Header
                {
                    public Header()
                    {
                    }
                }

                internal class Revisions
                {
                    public Revisions()
                    {
                    }
                }

                internal class BomConfigurations
                {
                    public BomConfigurations()
                    {
                    }
                }
            }

            internal partial class DataTables
            {
                internal class Data
                {
                    public Data()
                    {
                    }

                    /// <summary>
                    /// These Columns nest under DataTables.Data, so they are a different type from
                    /// Controls.Data.Columns.
                    /// </summary>
                    internal class Columns
                    {
                        public Columns()
                        {
                        }
                    }
                }
            }
        }
    }
}
