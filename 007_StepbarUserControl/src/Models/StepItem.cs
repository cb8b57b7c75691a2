/*
 * Bindable step model: each setter goes through Prism's SetProperty, which stores the value and
 * raises PropertyChanged only when it differs from the current one.
 */
using Prism.Mvvm;

namespace StepbarUserControl.Models
{
    public class StepItem : BindableBase, IStepItem
    {
        private string title = "";
        public string Title
        {
            get { return title; }
            set
            {
                SetProperty(ref title, value);
            }
        }
        private string description = "";
        public string Description
        {
            get { return description; }
            set
            {
                SetProperty(ref description, value);
            }
        }

        /// <summary>
        /// Left unset, a step's state is Pending, the enum's first (zero) member.
        /// </summary>
        private StepStateType state;
        public StepStateType State
        {
            get { return state; }
            set
            {
                SetProperty(ref state, value);
            }
        }
    }
}
