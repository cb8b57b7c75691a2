// Stand-in for Prism (Prism.Core, Prism.Wpf, Prism.Unity), which no registry serves:
// the Prism.Commands members that the project calls.
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;

namespace Prism.Commands;

/// <summary>
/// An ICommand whose CanExecuteChanged is raised on demand or when an observed property changes.
/// </summary>
public abstract class DelegateCommandBase : ICommand
{
    private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

    public event EventHandler CanExecuteChanged;

    public void RaiseCanExecuteChanged()
    {
        var handler = CanExecuteChanged;
        if (handler == null) return;
        if (synchronizationContext != null && synchronizationContext != SynchronizationContext.Current)
            synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
        else
            handler(this, EventArgs.Empty);
    }

    public abstract bool CanExecute(object parameter);

    public abstract void Execute(object parameter);

    /// <summary>
    /// Raises CanExecuteChanged whenever a property on the path of the expression changes,
    /// following each object of a path such as <c>() => Status.GameStart</c>.
    /// </summary>
    protected void ObservesPropertyInternal(LambdaExpression expression)
    {
        // Observing the same expression a second time simply adds another set of subscriptions in
        // this stub, unlike Prism, which throws an ArgumentException because the property is
        // already being observed.
        var path = new List<MemberExpression>();
        for (var e = expression.Body as MemberExpression; e != null; e = e.Expression as MemberExpression)
            path.Insert(0, e);
        if (path.Count == 0) throw new ArgumentException("The expression must name a property.", nameof(expression));
        var root = path[0].Expression == null ? null : Expression.Lambda(path[0].Expression).Compile().DynamicInvoke();
        new PathObserver(path, RaiseCanExecuteChanged).Observe(root, 0);
    }

    private sealed class PathObserver(List<MemberExpression> path, Action changed)
    {
        private readonly (INotifyPropertyChanged Owner, PropertyChangedEventHandler Handler)[] subscriptions
            = new (INotifyPropertyChanged, PropertyChangedEventHandler)[path.Count];

        public void Observe(object owner, int level)
        {
            for (var i = level; i < path.Count; i++)
            {
                if (subscriptions[i].Owner != null) subscriptions[i].Owner.PropertyChanged -= subscriptions[i].Handler;
                subscriptions[i] = default;
            }
            if (owner == null || level >= path.Count) return;
            var member = path[level].Member;
            if (owner is INotifyPropertyChanged notifier)
            {
                PropertyChangedEventHandler handler = (s, e) =>
                {
                    if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != member.Name) return;
                    Observe(GetValue(member, owner), level + 1);
                    changed();
                };
                notifier.PropertyChanged += handler;
                subscriptions[level] = (notifier, handler);
            }
            Observe(GetValue(member, owner), level + 1);
        }

        private static object GetValue(MemberInfo member, object owner) => member switch
        {
            PropertyInfo p => p.GetValue(owner),
            FieldInfo f => f.GetValue(owner),
            _ => null,
        };
    }
}

public class DelegateCommand : DelegateCommandBase
{
    private readonly Action executeMethod;
    private readonly Func<bool> canExecuteMethod;

    public DelegateCommand(Action executeMethod) : this(executeMethod, () => true) { }

    public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
    {
        this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
    }

    public void Execute() => executeMethod();

    public bool CanExecute() => canExecuteMethod();

    public override void Execute(object parameter) => Execute();

    public override bool CanExecute(object parameter) => CanExecute();

    public DelegateCommand ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
    {
        ObservesPropertyInternal(propertyExpression);
        return this;
    }
}

public class DelegateCommand<T> : DelegateCommandBase
{
    private readonly Action<T> executeMethod;
    private readonly Func<T, bool> canExecuteMethod;

    public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true) { }

    /// <summary>
    /// This stub accepts any T. Prism instead throws an InvalidCastException here when T is a value
    /// type that is not Nullable.
    /// </summary>
    public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
    {
        this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
    }

    public void Execute(T parameter) => executeMethod(parameter);

    public bool CanExecute(T parameter) => canExecuteMethod(parameter);

    public override void Execute(object parameter) => Execute(parameter == null ? default : (T)parameter);

    public override bool CanExecute(object parameter) => CanExecute(parameter == null ? default : (T)parameter);

    public DelegateCommand<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
    {
        ObservesPropertyInternal(propertyExpression);
        return this;
    }
}
