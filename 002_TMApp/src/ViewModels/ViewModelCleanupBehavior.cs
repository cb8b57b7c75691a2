/*
 * Disposes a window's DataContext when the window closes, if that DataContext implements
 * IDisposable.
 */
namespace TMApp.ViewModels;

public class ViewModelCleanupBehavior : Behavior<Window> {
    protected override void OnAttached() {
        base.OnAttached();
        AssociatedObject.Closed += WindowClosed;
    }

    private void WindowClosed(object? sender, EventArgs e) {
        var disposable = AssociatedObject.DataContext as IDisposable;
        disposable?.Dispose();
    }
    protected override void OnDetaching() {
        base.OnDetaching();
        // Unsubscribes so that a detached behavior no longer disposes the DataContext.
        AssociatedObject.Closed -= WindowClosed;
    }
}
