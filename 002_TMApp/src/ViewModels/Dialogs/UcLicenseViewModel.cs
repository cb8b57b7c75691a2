/*
 * View model for a license-number entry dialog with a fixed title: Register closes the dialog with
 * OK and the entered number under the "lic" key, while Cancel closes it with Cancel and no
 * parameters.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Dialogs;
using System.Windows.Controls;
using TMApp.Models;

namespace TMApp.ViewModels.Dialogs
{
    public class UcLicenseViewModel : BindableBase, IDialogAware
    {
        public UcLicenseViewModel()
        {

        }

        private string licenseNo = "";
        public string LicenseNo
        {
            get { return licenseNo; }
            set => SetProperty(ref licenseNo, value);
        }

        private DelegateCommand cancelCommand = null!;
        public DelegateCommand CancelCommand =>
            cancelCommand ??= new DelegateCommand(ExecuteCancelCommand);

        void ExecuteCancelCommand()
        {
            RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
        }

        private DelegateCommand registCommnad = null!;
        public DelegateCommand RegistCommand =>
            registCommnad ??= new DelegateCommand(ExecuteRegistCommand, CanExecuteRegistCommand)
                .ObservesProperty(() => LicenseNo);

        void ExecuteRegistCommand()
        {
            var dialogResult = new DialogResult(ButtonResult.OK);
            dialogResult.Parameters.Add("lic", LicenseNo);
            RequestClose.Invoke(dialogResult);
        }

        bool CanExecuteRegistCommand()
        {
            // Null or an empty string disables Register; a single character, even a space, enables
            // it.
            return (LicenseNo != null) && (LicenseNo.Length > 0);
        }

        public string Title => "ライセンス番号認証";

        public DialogCloseListener RequestClose { get; }

        public bool CanCloseDialog()  => true;
        public void OnDialogClosed() {}

        public void OnDialogOpened(IDialogParameters parameters) {}
    }
}
