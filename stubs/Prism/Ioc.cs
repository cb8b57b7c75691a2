// Stand-in for Prism (Prism.Core, Prism.Wpf, Prism.Unity), which no registry serves:
// the Prism.Ioc members that the project calls, over the Unity container.
using Prism.Dialogs;
using Prism.Mvvm;

namespace Prism.Ioc;

public interface IContainerProvider
{
    object Resolve(Type type);
    object Resolve(Type type, string name);
}

public interface IContainerRegistry
{
    IContainerRegistry Register(Type from, Type to);
    IContainerRegistry Register(Type from, Type to, string name);
    IContainerRegistry RegisterSingleton(Type from, Type to);
    IContainerRegistry RegisterInstance(Type type, object instance);
}

public interface IContainerExtension : IContainerProvider, IContainerRegistry { }

public static class ContainerExtensions
{
    public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

    public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        => registry.Register(typeof(TFrom), typeof(TTo));

    public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

    public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry)
        => registry.RegisterSingleton(typeof(T), typeof(T));

    public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance)
        => registry.RegisterInstance(typeof(T), instance);

    /// <summary>Registers a dialog's view under its name (the view's class name by default).</summary>
    public static void RegisterDialog<TView>(this IContainerRegistry registry, string name = null)
        => registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

    /// <summary>Registers a dialog's view with the view model it is shown with.</summary>
    public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string name = null)
        where TViewModel : IDialogAware
    {
        ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
        registry.RegisterDialog<TView>(name);
    }

    /// <summary>Registers the window that dialogs are shown in.</summary>
    public static void RegisterDialogWindow<TWindow>(this IContainerRegistry registry) where TWindow : IDialogWindow
        => registry.Register(typeof(IDialogWindow), typeof(TWindow));

    /// <summary>Registers a view that a region navigates to under its name (the view's class name by default).</summary>
    public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
        => registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);
}
