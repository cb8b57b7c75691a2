/*
 * Attached properties that recolour a DataGrid cell from the data it is bound to: a game result
 * drives the cell background, and two flags drive the text colour. Each property's change callback
 * ignores any element that is not a DataGridCell, so setting the properties elsewhere stores the
 * value but changes nothing visible. KikenFlag and FreeSpace both write Foreground, so when both
 * hold their marked values, the one changed last decides the colour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TMApp.Models;

namespace TMApp.Behaviors;

internal class GameResultBehavior {
  /// <summary>
  /// Defaults to NotStart, and WPF calls PropertyChanged only when the value actually changes, so a
  /// cell that stays at NotStart never has its background touched.
  /// </summary>
  public static readonly DependencyProperty GameResultProperty =
    DependencyProperty.RegisterAttached(
      "GameResult",
      typeof(Result),
      typeof(GameResultBehavior),
      new PropertyMetadata(
        Result.NotStart,
        new PropertyChangedCallback(PropertyChanged)));

  public static Result GetGameResult(DependencyObject obj) {
    return (Result)obj.GetValue(GameResultProperty);
  }

  public static void SetGameResult(DependencyObject obj, Result value) {
    obj.SetValue(GameResultProperty, value);
  }

  private static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
    if (d is DataGridCell cell) {
      // Win sets a pink brush; any other value clears it back to the cell's own background.
      if (GetGameResult(d) == Result.Win) {
        cell.Background = new SolidColorBrush(Colors.Pink);
      } else {
        cell.ClearValue(Control.BackgroundProperty);
      }
    }
  }

  public static readonly DependencyProperty KikenFlagProperty =
    DependencyProperty.RegisterAttached(
      "KikenFlag",
      typeof(KikenFlag),
      typeof(GameResultBehavior),
      new PropertyMetadata(
        KikenFlag.Normal,
        new PropertyChangedCallback(KikenFlagChange)));

  public static KikenFlag GetKikenFlag(DependencyObject obj) {
    return (KikenFlag)obj.GetValue(KikenFlagProperty);
  }

  public static void SetKikenFlag(DependencyObject obj, KikenFlag value) {
    obj.SetValue(KikenFlagProperty, value);
  }

  /// <summary>
  /// Only the Kiken value acts here: it turns the text red. A later change to any other value
  /// leaves the red foreground in place, because no branch clears it.
  /// </summary>
  private static void KikenFlagChange(DependencyObject d, DependencyPropertyChangedEventArgs e) {
    if (d is DataGridCell cell) {
      if (GetKikenFlag(d) == KikenFlag.Kiken) {
        cell.Foreground = new SolidColorBrush(Colors.Red);
      }
    }
  }

  public static readonly DependencyProperty FreeSpaceProperty =
    DependencyProperty.RegisterAttached(
      "FreeSpace",
      typeof(FreeSpace),
      typeof(GameResultBehavior),
      new PropertyMetadata(
        FreeSpace.NotFreeSpace,
        new PropertyChangedCallback(FreeSpaceChange)));

  public static FreeSpace GetFreeSpace(DependencyObject obj) {
    return (FreeSpace)obj.GetValue(FreeSpaceProperty);
  }

  public static void SetFreeSpace(DependencyObject obj, FreeSpace value) {
    obj.SetValue(FreeSpaceProperty, value);
  }

  /// <summary>
  /// Works like KikenFlagChange but sets blue for FreeSpace, and other values leave Foreground
  /// unchanged.
  /// </summary>
  private static void FreeSpaceChange(DependencyObject d, DependencyPropertyChangedEventArgs e) {
    if (d is DataGridCell cell) {
      if (GetFreeSpace(d) == FreeSpace.FreeSpace) {
        cell.Foreground = new SolidColorBrush(Colors.Blue);
      }
    }
  }
}
