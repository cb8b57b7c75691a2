// Stand-in for Prism (Prism.Core, Prism.Wpf, Prism.Unity), which no registry serves:
// the Prism.Unity application start, over the Unity container.
using System.Reflection;
using System.Windows;
using Prism.Dialogs;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using Unity;

namespace Prism.Unity;

/// <summary>
/// On start: the Startup event, RegisterTypes, ConfigureModuleCatalog, each module's
/// RegisterTypes and OnInitialized, CreateShell, then the shell is shown.
/// </summary>
public abstract class PrismApplication : Application
{
    public IContainerProvider Container { get; private set; }

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        // A Startup handler that called Shutdown (a second instance, say) ends the start here.
        if (typeof(Application).GetProperty("IsShuttingDown", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) is true)
            return;

        // Only the region manager, dialog service and dialog window are set up here. Prism's own
        // start also registers more of its services, such as its event aggregator, and those
        // cannot be resolved from this container.
        var unity = new UnityContainer();
        var container = new UnityContainerExtension(unity);
        Container = container;
        ViewModelLocator.ViewModelFactory = type => container.Resolve(type);
        container.RegisterInstance(typeof(IContainerProvider), container);
        container.RegisterInstance(typeof(IRegionManager), new RegionManager(container));
        container.RegisterInstance(typeof(IDialogService), new DialogService(container));
        unity.RegisterFactory<IDialogWindow>(_ => new DialogWindow());
        RegisterTypes(container);

        var catalog = new ModuleCatalog();
        ConfigureModuleCatalog(catalog);
        var modules = catalog.Modules.Select(type => (IModule)container.Resolve(type)).ToList();
        modules.ForEach(module => module.RegisterTypes(container));
        modules.ForEach(module => module.OnInitialized(container));

        var shell = CreateShell();
        if (shell == null) return;
        ViewModelLocator.AutoWire(shell);
        MainWindow = shell;
        shell.Show();
    }

    protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

    protected abstract Window CreateShell();

    protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog) { }
}

internal class UnityContainerExtension(IUnityContainer container) : IContainerExtension
{
    public object Resolve(Type type) => container.Resolve(type);

    public object Resolve(Type type, string name) => container.Resolve(type, name);

    public IContainerRegistry Register(Type from, Type to)
    {
        container.RegisterType(from, to);
        return this;
    }

    public IContainerRegistry Register(Type from, Type to, string name)
    {
        container.RegisterType(from, to, name);
        return this;
    }

    public IContainerRegistry RegisterSingleton(Type from, Type to)
    {
        container.RegisterSingleton(from, to);
        return this;
    }

    public IContainerRegistry RegisterInstance(Type type, object instance)
    {
        container.RegisterInstance(type, instance);
        return this;
    }
}
