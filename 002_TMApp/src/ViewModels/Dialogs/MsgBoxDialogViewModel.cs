namespace TMApp.ViewModels.Dialogs {
  public enum MsgIconType {
    Error,        // Err
    Information,       //  Inf
    Question,     // Question
    Exclamation      // Excla
  }

  /// <summary>
  /// Sets which answers the dialog can return.
  /// </summary>
  public enum MsgButtonType {
    OK,        // OK
    OKCancel,      // OK Cancel
    YesNoCancel,      // Yes No Cancel
    YesNo      // Yes No
  }
}
