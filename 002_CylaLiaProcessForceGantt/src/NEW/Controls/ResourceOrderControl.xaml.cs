/*
 * Code-behind for a WPF user control with one dependency property holding a list of strings, while
 * the constructor only loads the XAML layout.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>
    /// Logika interakcji dla klasy ResourceOrderControl.xaml
    /// </summary>
    public partial class ResourceOrderControl : UserControl
    {

        public List<string> TMPAssignemtns
        {
            get { return (List<string>)GetValue(TMPAssignemtnsProperty); }
            set { SetValue(TMPAssignemtnsProperty, value); }
        }

        /// <summary>
        /// The default list given in PropertyMetadata is created once at registration and shared by
        /// every ResourceOrderControl that does not set its own value.
        /// </summary>
        public static readonly DependencyProperty TMPAssignemtnsProperty =
            DependencyProperty.Register(nameof(TMPAssignemtns), typeof(List<string>), typeof(ResourceOrderControl), new PropertyMetadata(new List<string>() { "asdasdasd", "gggdsfd", "sdsadasd" }));


        public ResourceOrderControl()
        {
            InitializeComponent();
        }


    }
}
