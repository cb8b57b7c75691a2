// Stand-in for Prism (Prism.Core, Prism.Wpf, Prism.Unity), which no registry serves:
// the Prism.Mvvm members that the project calls.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Navigation.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Unity")]

namespace Prism.Mvvm;

/// <summary>
/// Base of the bindable models and view models.
/// </summary>
public abstract class BindableBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Stores the value and raises PropertyChanged, only when it differs from the stored one.
    /// </summary>
    protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
        storage = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        return true;
    }
}

/// <summary>
/// Keeps the validation errors of each property and reports their changes through the callback
/// that its owner gives, so that the owner can raise ErrorsChanged.
/// </summary>
public class ErrorsContainer<T>
{
    private readonly Action<string> raiseErrorsChanged;
    private readonly Dictionary<string, List<T>> validationResults = [];

    public ErrorsContainer(Action<string> raiseErrorsChanged)
        => this.raiseErrorsChanged = raiseErrorsChanged ?? throw new ArgumentNullException(nameof(raiseErrorsChanged));

    public bool HasErrors => validationResults.Count != 0;

    public IEnumerable<T> GetErrors(string propertyName)
        => validationResults.TryGetValue(propertyName ?? string.Empty, out var errors) ? errors : [];

    public void ClearErrors(string propertyName) => SetErrors(propertyName, []);

    public void SetErrors(string propertyName, IEnumerable<T> newValidationResults)
    {
        var name = propertyName ?? string.Empty;
        var hadErrors = validationResults.ContainsKey(name);
        var errors = newValidationResults?.ToList() ?? [];
        if (errors.Count != 0) validationResults[name] = errors;
        else validationResults.Remove(name);
        if (hadErrors || errors.Count != 0) raiseErrorsChanged(name);
    }
}

/// <summary>
/// The attached property AutoWireViewModel: a view X.Views[.Sub].Name gets the view model
/// X.ViewModels[.Sub].NameViewModel as its DataContext, built by the container.
/// </summary>
public static class ViewModelLocator
{
    public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
        "AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator), new PropertyMetadata(null, AutoWireViewModelChanged));

    public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);

    public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

    /// <summary>Builds a view model of the given type; the application points it at its container.</summary>
    internal static Func<Type, object> ViewModelFactory { get; set; } = Activator.CreateInstance;

    private static readonly Dictionary<Type, Type> registeredViewModels = [];

    /// <summary>Pairs a view with a view model whose name does not follow the convention.</summary>
    internal static void Register(Type viewType, Type viewModelType) => registeredViewModels[viewType] = viewModelType;

    private static void AutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is true && d is FrameworkElement view) AutoWire(view);
    }

    /// <summary>Sets the view model of a view that has none yet.</summary>
    internal static void AutoWire(FrameworkElement view)
    {
        if (view.ReadLocalValue(FrameworkElement.DataContextProperty) != DependencyProperty.UnsetValue) return;
        var viewModelType = GetViewModelType(view.GetType());
        if (viewModelType != null) view.DataContext = ViewModelFactory(viewModelType);
    }

    internal static Type GetViewModelType(Type viewType)
    {
        if (registeredViewModels.TryGetValue(viewType, out var registered)) return registered;
        var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
        name += name.EndsWith("View") ? "Model" : "ViewModel";
        return viewType.Assembly.GetType(name);
    }
}
