/*
 * Sets up the substitute form when it loads. It adds user-defined fields taken from a substitute
 * document created through the UDO factory. It then updates the resizer of the item event
 * registered for this form type from the loaded layout, and finally shows the form. The nested
 * classes declare no members and only give named groupings under the form type.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Substitute {
    [CylaLia.Core.UI.Attributes.LoadForm("UI/Forms/Custom/Substitute/SubstituteForm.xml", new string[] {
            "DORBEFEN_Substitute"}, CylaLia.ProcessForce.API.RequiredLicenceType.Production, global::CylaLia.ProcessForce.API.RequiredLicenceType.Base)]
    public class SubstituteForm : AbstractFormInitializer {
        public SubstituteForm(Application application) : base(application) { }

		public override void InitializeForm(Form form) {
			try {
				// The form is passed by ref, so InitializeUserFields can hand back a different
				// form reference, and the resizer update below uses that reference.
				UDFInitializator.InitializeUserFields((ISubstitute)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute), ref form);
				(UIInitializator.ItemEventRegister.GetProperEvent(FormType) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
			} finally {
				// Set in finally so that the form becomes visible even when field setup or the
				// resizer update throws.
				form.VisibleEx = true;
			}
		}

		public class Controls {

            internal class Revisions {

                internal class Columns {
                }
            }

            internal class BomConfigurations {

                internal class Columns {
                }
            }

            internal class Data {

                internal class Columns {
                }
            }
        }

        public class DataSources {

            internal class UserDataSources {

                internal class Header {
                }
                internal class Revisions {
                }
                internal class BomConfigurations {
                }
            }

            internal class DataTables {

                internal class Data {

                    internal class Columns {
                    }
                }
            }
        }

        public class ChooseFromLists {

            internal class Header {
            }

            internal class Revisions {
            }

            internal class BomConfigurations {
            }
        }

        internal class ContextMenus {

            internal class Revisions {
            }

            internal class BomConfigurations {
            }
        }
    }
}
