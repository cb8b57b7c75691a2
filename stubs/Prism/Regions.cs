// Stand-in for Prism (Prism.Core, Prism.Wpf, Prism.Unity), which no registry serves:
// the Prism.Navigation.Regions members that the project calls. A region is a ContentControl
// named by the attached property RegionManager.RegionName; it shows one view at a time.
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Navigation.Regions;

/// <summary>
/// KeepAlive = false: the view is let go when the region shows another one; otherwise it is kept
/// and shown again when navigated to.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class RegionMemberLifetimeAttribute : Attribute
{
    public bool KeepAlive { get; set; } = true;
}

public interface IRegionManager
{
    /// <summary>Shows the view in the region if it shows nothing yet, now or when the region appears.</summary>
    IRegionManager RegisterViewWithRegion(string regionName, Type viewType);

    /// <summary>Shows the view registered for navigation under the name, now or when the region appears.</summary>
    void RequestNavigate(string regionName, string source);
}

public class RegionManager : IRegionManager
{
    public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
        "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, RegionNameChanged));

    public static string GetRegionName(DependencyObject obj) => (string)obj.GetValue(RegionNameProperty);

    public static void SetRegionName(DependencyObject obj, string value) => obj.SetValue(RegionNameProperty, value);

    private static readonly Dictionary<string, ContentControl> regions = [];

    /// <summary>What to show in a region whose control does not exist yet.</summary>
    private static readonly Dictionary<string, Action> pending = [];

    private readonly IContainerProvider container;
    private readonly Dictionary<(string Region, string Name), FrameworkElement> keptViews = [];

    internal RegionManager(IContainerProvider container) => this.container = container;

    private static void RegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ContentControl control || e.NewValue is not string name) return;
        regions[name] = control;
        if (pending.Remove(name, out var show)) show();
    }

    public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
    {
        void show() => Show(regionName, null, CreateView(container.Resolve(viewType)));
        if (!regions.TryGetValue(regionName, out var control)) pending.TryAdd(regionName, show);
        else if (control.Content == null) show();
        return this;
    }

    public void RequestNavigate(string regionName, string source)
    {
        void navigate() => Show(regionName, source, keptViews.TryGetValue((regionName, source), out var kept)
            ? kept : CreateView(container.Resolve(typeof(object), source)));
        if (regions.ContainsKey(regionName)) navigate();
        else pending[regionName] = navigate;
    }

    private static FrameworkElement CreateView(object view)
    {
        var element = (FrameworkElement)view;
        ViewModelLocator.AutoWire(element);
        return element;
    }

    private void Show(string regionName, string name, FrameworkElement view)
    {
        var keepAlive = (view.DataContext?.GetType().GetCustomAttribute<RegionMemberLifetimeAttribute>()
            ?? view.GetType().GetCustomAttribute<RegionMemberLifetimeAttribute>())?.KeepAlive ?? true;
        if (name != null && keepAlive) keptViews[(regionName, name)] = view;
        regions[regionName].Content = view;
    }
}
