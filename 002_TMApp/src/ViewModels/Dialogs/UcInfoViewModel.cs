/*
 * View model for a simple information dialog: on opening it takes an optional title from the
 * dialog parameters, and its single button command closes the dialog through the Prism close
 * listener.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Dialogs;
using TMApp.Extentions;
using TMApp.Models;
using TMApp.Properties;

namespace TMApp.ViewModels.Dialogs
{
    public class UcInfoViewModel : BindableBase, IDialogAware
    {
        private string title = "";
        public string Title
        {
            get { return title; }
            set => SetProperty(ref title, value);
        }

        public string AppName { get; set; } = null!;
        public string EMail { get; set; } = null!;

        public void OnDialogOpened(IDialogParameters parameters)
        {

            // Cleared first so a reopened instance never keeps an old title; null parameters or a
            // missing "Title" key leave it empty.
            this.Title = "";

            if ((parameters != null) && parameters.ContainsKey("Title"))
            {
                this.Title = parameters.GetValue<string>("Title");
            }
        }

        public DialogCloseListener RequestClose { get; }

        private DelegateCommand btnClick = null!;
        public DelegateCommand BtnClick =>
            btnClick ??= new DelegateCommand(ExecuteBtnClick);

        void ExecuteBtnClick()
        {
            // Closes with a result built with no ButtonResult passed and no parameters added, so
            // the caller learns nothing about which button was used.
            RequestClose.Invoke(new DialogResult());
        }

        public bool CanCloseDialog() => true;
        public void OnDialogClosed()
        {
        }
    }
}
