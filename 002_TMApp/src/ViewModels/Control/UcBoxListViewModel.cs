/*
 * A bindable view model with no properties, commands or state.
 */
using Prism.Mvvm;

namespace TMApp.ViewModels.Control
{
    public class UcBoxListViewModel : BindableBase
    {
        public UcBoxListViewModel()
        {
        }
    }
}
