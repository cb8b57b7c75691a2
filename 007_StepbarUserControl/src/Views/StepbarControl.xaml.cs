/*
 * WPF user control that exposes two dependency properties, Steps and StepTitle, so a host can set
 * or bind a collection of step items and a title. The visual layout comes from the XAML that
 * InitializeComponent loads, so the constructor must run it first.
 */
using StepbarUserControl.Models;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace StepbarUserControl.Views
{
    /// <summary>
    /// WPF StepBar Control
    /// </summary>
    public partial class StepbarControl : UserControl
    {
        public StepbarControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to null, so Steps stays null until a host sets or binds a collection. Adding or
        /// removing items is reported by the ObservableCollection itself.
        /// </summary>
        public static readonly DependencyProperty StepsProperty =
            DependencyProperty.Register("Steps", typeof(ObservableCollection<IStepItem>), typeof(StepbarControl),
            new PropertyMetadata(null));

        public ObservableCollection<IStepItem> Steps
        {
            get => (ObservableCollection<IStepItem>)GetValue(StepsProperty);
            set => SetValue(StepsProperty, value);
        }

        /// <summary>
        /// Defaults to an empty string rather than null, so StepTitle reads as "" when no title is
        /// set.
        /// </summary>
        public static readonly DependencyProperty StepTitleProperty =
            DependencyProperty.Register("StepTitle", typeof(string), typeof(StepbarControl),
            new PropertyMetadata(""));

        public string StepTitle
        {
            get => (string)GetValue(StepTitleProperty);
            set => SetValue(StepTitleProperty, value);
        }
    }
}
