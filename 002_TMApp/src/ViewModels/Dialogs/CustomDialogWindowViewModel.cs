/*
 * An empty bindable view model that adds no properties, commands or dialog callbacks to
 * BindableBase.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Mvvm;
using Prism.Dialogs;

namespace TMApp.ViewModels.Dialogs
{
    public class CustomDialogWindowViewModel : BindableBase
    {
    }
}
