// Stand-in for Microsoft.Xaml.Behaviors.Wpf, which no registry serves: Behavior<T>, the
// Interaction.Behaviors and Interaction.Triggers attached collections, EventTrigger and
// InvokeCommandAction. The classes derive from Freezable (Animatable), so bindings inside them find
// the associated element's DataContext through WPF's inheritance context.
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors;

/// <summary>Something attached to one element: a behavior, a trigger or a trigger action.</summary>
public abstract class AttachableBase : Animatable
{
    internal DependencyObject AssociatedElement;

    internal void Attach(DependencyObject element)
    {
        AssociatedElement = element;
        OnAttached();
    }

    internal void Detach()
    {
        OnDetaching();
        AssociatedElement = null;
    }

    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetaching()
    {
    }

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
}

/// <summary>A collection that attaches its items to the element it is attached to.</summary>
public class AttachableCollection<T> : FreezableCollection<T> where T : AttachableBase
{
    private DependencyObject element;

    public AttachableCollection()
    {
        ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
    }

    internal void Attach(DependencyObject associatedElement)
    {
        element = associatedElement;
        foreach (var item in this)
        {
            item.Attach(element);
        }
    }

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (element == null)
        {
            return;
        }
        foreach (T item in e.OldItems ?? Array.Empty<T>())
        {
            item.Detach();
        }
        foreach (T item in e.NewItems ?? Array.Empty<T>())
        {
            item.Attach(element);
        }
    }

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
}

public abstract class Behavior : AttachableBase
{
}

public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    protected T AssociatedObject => (T)AssociatedElement;
}

public abstract class TriggerAction : AttachableBase
{
    protected abstract void Invoke(object parameter);

    internal void CallInvoke(object parameter) => Invoke(parameter);
}

public class TriggerActionCollection : AttachableCollection<TriggerAction>
{
}

/// <summary>Runs its actions; the actions go between the trigger's tags.</summary>
[ContentProperty(nameof(Actions))]
public abstract class TriggerBase : AttachableBase
{
    private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
        nameof(Actions), typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

    public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

    protected TriggerBase()
    {
        SetValue(ActionsPropertyKey, new TriggerActionCollection());
    }

    public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

    protected override void OnAttached() => Actions.Attach(AssociatedElement);

    protected void InvokeActions(object parameter)
    {
        foreach (var action in Actions)
        {
            action.CallInvoke(parameter);
        }
    }
}

/// <summary>Runs its actions when the associated element raises the event named EventName.</summary>
public class EventTrigger : TriggerBase
{
    private string eventName;
    private EventInfo eventInfo;
    private Delegate handler;

    public string EventName
    {
        get => eventName;
        set
        {
            Unsubscribe();
            eventName = value;
            Subscribe();
        }
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        Subscribe();
    }

    protected override void OnDetaching()
    {
        Unsubscribe();
        base.OnDetaching();
    }

    // XAML may attach the trigger before or after it sets EventName, so either step subscribes.
    private void Subscribe()
    {
        if (AssociatedElement == null || eventName == null)
        {
            return;
        }
        // Routed events have CLR wrappers too, so reflection finds both kinds.
        eventInfo = AssociatedElement.GetType().GetEvent(eventName)
            ?? throw new ArgumentException($"{AssociatedElement.GetType().Name} has no event named {eventName}.");
        handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this,
            typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
        eventInfo.AddEventHandler(AssociatedElement, handler);
    }

    private void Unsubscribe()
    {
        eventInfo?.RemoveEventHandler(AssociatedElement, handler);
        eventInfo = null;
    }

    private void OnEvent(object sender, EventArgs e) => InvokeActions(e);
}

public class TriggerCollection : AttachableCollection<TriggerBase>
{
}

public class BehaviorCollection : AttachableCollection<Behavior>
{
}

/// <summary>Executes Command with CommandParameter when it can execute.</summary>
public class InvokeCommandAction : TriggerAction
{
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
        nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
        nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    protected override void Invoke(object parameter)
    {
        if (Command != null && Command.CanExecute(CommandParameter))
        {
            Command.Execute(CommandParameter);
        }
    }
}

/// <summary>
/// The attached collections. They are registered under other names, so XAML reaches them through
/// GetBehaviors/GetTriggers, which create the collection on first use and add the items to it.
/// </summary>
public static class Interaction
{
    public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
        "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction),
        new PropertyMetadata(null, (d, e) => ((BehaviorCollection)e.NewValue)?.Attach(d)));

    public static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
        "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction),
        new PropertyMetadata(null, (d, e) => ((TriggerCollection)e.NewValue)?.Attach(d)));

    public static BehaviorCollection GetBehaviors(DependencyObject obj)
    {
        if (obj.GetValue(BehaviorsProperty) is not BehaviorCollection behaviors)
        {
            behaviors = new BehaviorCollection();
            obj.SetValue(BehaviorsProperty, behaviors);
        }
        return behaviors;
    }

    public static TriggerCollection GetTriggers(DependencyObject obj)
    {
        if (obj.GetValue(TriggersProperty) is not TriggerCollection triggers)
        {
            triggers = new TriggerCollection();
            obj.SetValue(TriggersProperty, triggers);
        }
        return triggers;
    }
}
