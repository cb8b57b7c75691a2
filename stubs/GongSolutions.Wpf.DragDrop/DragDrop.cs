// Stand-in for gong-wpf-dragdrop (GongSolutions.Wpf.DragDrop), which no registry serves: the
// interfaces the view models implement, DefaultDragHandler, DropTargetAdorners.Highlight and the
// DragDrop attached properties, handing the work on to WPF's own System.Windows.DragDrop.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]

namespace GongSolutions.Wpf.DragDrop;

public interface IDragInfo
{
    /// <summary>The data item under the pointer when the drag began.</summary>
    object SourceItem { get; }

    /// <summary>The data handed to the drop target; the drag starts only when it is set.</summary>
    object Data { get; set; }

    /// <summary>The effects the drag allows; the drag starts only when not None.</summary>
    DragDropEffects Effects { get; set; }
}

/// <summary>
/// Unlike the library's IDropInfo, this one carries no insert index or target collection, so a
/// handler cannot learn where among the items the drop falls.
/// </summary>
public interface IDropInfo
{
    object Data { get; }

    /// <summary>The data item under the pointer, or null.</summary>
    object TargetItem { get; }

    DragDropEffects Effects { get; set; }

    /// <summary>The adorner type shown on the target item, e.g. DropTargetAdorners.Highlight.</summary>
    Type DropTargetAdorner { get; set; }
}

public interface IDropTarget
{
    void DragOver(IDropInfo dropInfo);

    void Drop(IDropInfo dropInfo);
}

public interface IDragSource
{
    void StartDrag(IDragInfo dragInfo);

    bool CanStartDrag(IDragInfo dragInfo);

    void Dropped(IDropInfo dropInfo);

    void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo);

    void DragCancelled();

    /// <summary>Returns true when the exception is handled and must not be rethrown.</summary>
    bool TryCatchOccurredException(Exception exception);
}

public class DefaultDragHandler
{
    /// <summary>Drags the source item itself, allowing copy and move.</summary>
    public void StartDrag(IDragInfo dragInfo)
    {
        // This stub drags only the pressed item. The library's DefaultDragHandler drags all
        // selected items, as a list when there are several, and sets Effects to None when there is
        // no data.
        dragInfo.Data = dragInfo.SourceItem;
        dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
    }
}

/// <summary>
/// Only Highlight is offered here. The library also has DropTargetAdorners.Insert, which draws an
/// insertion line.
/// </summary>
public static class DropTargetAdorners
{
    public static Type Highlight => typeof(DropTargetHighlightAdorner);
}

/// <summary>Draws a translucent frame over the target item.</summary>
public class DropTargetHighlightAdorner : Adorner
{
    public DropTargetHighlightAdorner(UIElement adornedElement) : base(adornedElement)
    {
        IsHitTestVisible = false;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        var rect = new Rect(AdornedElement.RenderSize);
        drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(0x40, 0x1E, 0x90, 0xFF)), new Pen(Brushes.DodgerBlue, 2), rect);
    }
}

internal class DragInfo : IDragInfo
{
    public object SourceItem { get; init; }
    public object Data { get; set; }
    public DragDropEffects Effects { get; set; }
}

internal class DropInfo : IDropInfo
{
    public object Data { get; init; }
    public object TargetItem { get; init; }
    public DragDropEffects Effects { get; set; }
    public Type DropTargetAdorner { get; set; }
}

/// <summary>
/// Attached properties for an ItemsControl: a press on an item followed by a move past the system
/// drag distance drags that item through DragHandler; over a target, DropHandler decides the effect
/// and receives the drop.
/// </summary>
public static class DragDrop
{
    public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
        "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

    public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
        "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

    public static readonly DependencyProperty DragHandlerProperty = DependencyProperty.RegisterAttached(
        "DragHandler", typeof(IDragSource), typeof(DragDrop));

    public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
        "DropHandler", typeof(IDropTarget), typeof(DragDrop));

    public static bool GetIsDragSource(UIElement element) => (bool)element.GetValue(IsDragSourceProperty);
    public static void SetIsDragSource(UIElement element, bool value) => element.SetValue(IsDragSourceProperty, value);
    public static bool GetIsDropTarget(UIElement element) => (bool)element.GetValue(IsDropTargetProperty);
    public static void SetIsDropTarget(UIElement element, bool value) => element.SetValue(IsDropTargetProperty, value);
    public static IDragSource GetDragHandler(UIElement element) => (IDragSource)element.GetValue(DragHandlerProperty);
    public static void SetDragHandler(UIElement element, IDragSource value) => element.SetValue(DragHandlerProperty, value);
    public static IDropTarget GetDropHandler(UIElement element) => (IDropTarget)element.GetValue(DropHandlerProperty);
    public static void SetDropHandler(UIElement element, IDropTarget value) => element.SetValue(DropHandlerProperty, value);

    // One pointer drags at a time, so the pending press and the running drag are kept here.
    private static object pressedItem;
    private static Point pressPoint;
    private static IDragSource currentSource;
    private static DragInfo currentDrag;
    private static DragDropEffects lastEffects;
    private static Adorner adorner;

    private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var element = (UIElement)d;
        element.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
        element.PreviewMouseMove -= OnPreviewMouseMove;
        element.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
        if ((bool)e.NewValue)
        {
            element.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            element.PreviewMouseMove += OnPreviewMouseMove;
            element.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
        }
    }

    private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var element = (UIElement)d;
        element.AllowDrop = (bool)e.NewValue;
        element.PreviewDragEnter -= OnPreviewDragOver;
        element.PreviewDragOver -= OnPreviewDragOver;
        element.PreviewDragLeave -= OnPreviewDragLeave;
        element.PreviewDrop -= OnPreviewDrop;
        if ((bool)e.NewValue)
        {
            element.PreviewDragEnter += OnPreviewDragOver;
            element.PreviewDragOver += OnPreviewDragOver;
            element.PreviewDragLeave += OnPreviewDragLeave;
            element.PreviewDrop += OnPreviewDrop;
        }
    }

    /// <summary>The item container of the ItemsControl that holds the element, or null.</summary>
    private static FrameworkElement ContainerOf(object sender, object originalSource)
        => originalSource is DependencyObject element
            ? ItemsControl.ContainerFromElement((ItemsControl)sender, element) as FrameworkElement
            : null;

    private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        pressedItem = ContainerOf(sender, e.OriginalSource)?.DataContext;
        pressPoint = e.GetPosition((IInputElement)sender);
    }

    private static void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) => pressedItem = null;

    private static void OnPreviewMouseMove(object sender, MouseEventArgs e)
    {
        if (pressedItem == null || e.LeftButton != MouseButtonState.Pressed)
        {
            return;
        }
        var moved = e.GetPosition((IInputElement)sender) - pressPoint;
        if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
            Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
        {
            return;
        }

        var element = (UIElement)sender;
        var dragInfo = new DragInfo { SourceItem = pressedItem };
        pressedItem = null;
        currentSource = GetDragHandler(element);
        try
        {
            Run(() =>
            {
                if (currentSource != null && !currentSource.CanStartDrag(dragInfo))
                {
                    return;
                }
                if (currentSource != null)
                {
                    currentSource.StartDrag(dragInfo);
                }
                else
                {
                    new DefaultDragHandler().StartDrag(dragInfo);
                }
                if (dragInfo.Data == null || dragInfo.Effects == DragDropEffects.None)
                {
                    return;
                }

                currentDrag = dragInfo;
                var result = System.Windows.DragDrop.DoDragDrop(element, dragInfo.Data, dragInfo.Effects);
                if (result == DragDropEffects.None)
                {
                    currentSource?.DragCancelled();
                }
                currentSource?.DragDropOperationFinished(result, dragInfo);
            });
        }
        finally
        {
            currentDrag = null;
            currentSource = null;
            RemoveAdorner();
        }
    }

    private static DropInfo CreateDropInfo(object sender, DragEventArgs e, out FrameworkElement container)
    {
        container = ContainerOf(sender, e.OriginalSource);
        // A drag from this program carries its own data; any other carries WPF's data object.
        return new DropInfo { Data = currentDrag != null ? currentDrag.Data : e.Data, TargetItem = container?.DataContext };
    }

    private static void OnPreviewDragOver(object sender, DragEventArgs e)
    {
        var dropInfo = CreateDropInfo(sender, e, out var container);
        var handler = GetDropHandler((UIElement)sender);
        // When no DropHandler is set, dropInfo.Effects stays None, so the target refuses every
        // drop. The library instead falls back to its DefaultDropHandler, which inserts or moves
        // the items in the target's collection.
        if (handler != null)
        {
            Run(() => handler.DragOver(dropInfo));
        }
        lastEffects = dropInfo.Effects & e.AllowedEffects;
        e.Effects = lastEffects;
        e.Handled = true;

        if (lastEffects == DragDropEffects.None || dropInfo.DropTargetAdorner == null || container == null)
        {
            RemoveAdorner();
        }
        else if (adorner == null || adorner.AdornedElement != container || adorner.GetType() != dropInfo.DropTargetAdorner)
        {
            RemoveAdorner();
            adorner = (Adorner)Activator.CreateInstance(dropInfo.DropTargetAdorner, container);
            AdornerLayer.GetAdornerLayer(container)?.Add(adorner);
        }
    }

    private static void OnPreviewDragLeave(object sender, DragEventArgs e) => RemoveAdorner();

    private static void OnPreviewDrop(object sender, DragEventArgs e)
    {
        RemoveAdorner();
        var dropInfo = CreateDropInfo(sender, e, out _);
        dropInfo.Effects = lastEffects;
        var handler = GetDropHandler((UIElement)sender);
        if (handler != null)
        {
            Run(() =>
            {
                handler.Drop(dropInfo);
                currentSource?.Dropped(dropInfo);
            });
        }
        e.Effects = lastEffects;
        e.Handled = true;
    }

    private static void RemoveAdorner()
    {
        if (adorner != null)
        {
            AdornerLayer.GetAdornerLayer(adorner.AdornedElement)?.Remove(adorner);
            adorner = null;
        }
    }

    /// <summary>Runs handler code; the drag source may take any exception it throws.</summary>
    private static void Run(Action action)
    {
        try
        {
            action();
        }
        catch (Exception ex) when (currentSource != null && currentSource.TryCatchOccurredException(ex))
        {
        }
    }
}
