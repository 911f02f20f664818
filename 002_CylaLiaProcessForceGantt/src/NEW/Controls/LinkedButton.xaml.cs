/*
 * Code-behind for a user control that exposes a Gantt model plus three strings (a display text, a
 * document entry and a type) as dependency properties for its markup and callers to bind. The
 * constructor only loads the markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>
    /// Interaction logic for LinkedButton.xaml
    /// </summary>
    public partial class LinkedButton : UserControl
    {
        public LinkedButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These wrappers only forward to GetValue and SetValue, because bindings and styles set
        /// the dependency property directly and would skip any extra code placed here.
        /// </summary>
        public GantModel Model
        {
            get
            {
                return (GantModel)GetValue(ModelProperty);
            }
            set
            {
                SetValue(ModelProperty, value);
            }
        }

        /// <summary>
        /// Registered with LinkedButton as owner and a null default, so the control holds no model
        /// until one is bound or set.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(GantModel), typeof(LinkedButton), new PropertyMetadata(default(GantModel)));

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// Text, DocEntry and Type default to the empty string rather than null, so anything
        /// reading them gets text before a value is set.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(LinkedButton), new PropertyMetadata(string.Empty));


        public string DocEntry
        {
            get
            {
                return (string)GetValue(DocEntryProperty);
            }
            set
            {
                SetValue(DocEntryProperty, value);
            }
        }

        public static readonly DependencyProperty DocEntryProperty =
            DependencyProperty.Register("DocEntry", typeof(string), typeof(LinkedButton), new PropertyMetadata(string.Empty));


        public string Type
        {
            get
            {
                return (string)GetValue(TypeProperty);
            }
            set
            {
                SetValue(TypeProperty, value);
            }
        }

        /// <summary>
        /// The registered name must match the wrapper's name for bindings in markup to find it.
        /// </summary>
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof(string), typeof(LinkedButton), new PropertyMetadata(string.Empty));

    }
}
