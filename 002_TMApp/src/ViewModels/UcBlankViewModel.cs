/*
 * Bindable view model with no properties, commands or state of its own.
 */
using Prism.Mvvm;

namespace TMApp.ViewModels
{
	public class UcBlankViewModel : BindableBase
	{
		public UcBlankViewModel()
		{

		}

	}
}
