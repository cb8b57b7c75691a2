// Stand-in for Prism (Prism.Core, Prism.Wpf, Prism.Unity), which no registry serves:
// the Prism.Modularity members that the project calls.
using Prism.Ioc;

namespace Prism.Modularity;

public interface IModule
{
    void RegisterTypes(IContainerRegistry containerRegistry);
    void OnInitialized(IContainerProvider containerProvider);
}

public enum InitializationMode
{
    /// <summary>The module is initialised when the application starts.</summary>
    WhenAvailable,
}

public interface IModuleCatalog
{
    IModuleCatalog AddModule(Type moduleType, InitializationMode mode);
    IEnumerable<Type> Modules { get; }
}

internal class ModuleCatalog : IModuleCatalog
{
    private readonly List<Type> modules = [];

    public IEnumerable<Type> Modules => modules;

    public IModuleCatalog AddModule(Type moduleType, InitializationMode mode)
    {
        modules.Add(moduleType);
        return this;
    }
}

public static class ModuleCatalogExtensions
{
    public static IModuleCatalog AddModule<T>(this IModuleCatalog catalog, InitializationMode mode = InitializationMode.WhenAvailable)
        where T : IModule
        => catalog.AddModule(typeof(T), mode);
}
