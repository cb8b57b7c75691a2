// Stand-in for Microsoft.WindowsAPICodePack (the Dialogs part), which no registry serves: the file
// dialog members the project calls, handed on to WPF's own Microsoft.Win32 file and folder dialogs.
using System.Collections.ObjectModel;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs;

public enum CommonFileDialogResult
{
    None = 0,
    OK = 1,
    Cancel = 2,
}

/// <summary>
/// A filter line; extensionList takes "*.csv", ".csv" or "csv", several joined by ',' or ';'.
/// </summary>
public class CommonFileDialogFilter
{
    /// <summary>The filter in the "Name|*.a;*.b" form of Microsoft.Win32.FileDialog.Filter.</summary>
    internal readonly string Win32Filter;

    public CommonFileDialogFilter(string displayName, string extensionList)
    {
        var patterns = extensionList.Split(',', ';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(x => "*." + x.TrimStart('*', '.'));
        Win32Filter = displayName + "|" + string.Join(";", patterns);
    }
}

public abstract class CommonFileDialog : IDisposable
{
    public string Title { get; set; }

    /// <summary>Extension without the dot, added when the name typed has none.</summary>
    public string DefaultExtension { get; set; }

    public bool RestoreDirectory { get; set; }

    public Collection<CommonFileDialogFilter> Filters { get; } = new();

    /// <summary>The chosen file, or folder when IsFolderPicker is set.</summary>
    public string FileName { get; protected set; }

    public CommonFileDialogResult ShowDialog()
    {
        bool? result = Show();
        return result == true ? CommonFileDialogResult.OK : CommonFileDialogResult.Cancel;
    }

    protected abstract bool? Show();

    /// <summary>Copies the shared settings onto a WPF file dialog and shows it.</summary>
    protected bool? ShowFileDialog(FileDialog dialog)
    {
        dialog.Title = Title;
        dialog.DefaultExt = DefaultExtension;
        dialog.RestoreDirectory = RestoreDirectory;
        dialog.Filter = string.Join("|", Filters.Select(f => f.Win32Filter));
        bool? result = dialog.ShowDialog();
        FileName = dialog.FileName;
        return result;
    }

    public void Dispose()
    {
    }
}

public class CommonOpenFileDialog : CommonFileDialog
{
    public bool IsFolderPicker { get; set; }

    protected override bool? Show()
    {
        if (IsFolderPicker)
        {
            var folderDialog = new OpenFolderDialog { Title = Title };
            bool? result = folderDialog.ShowDialog();
            FileName = folderDialog.FolderName;
            return result;
        }
        // The program also uses this dialog to name new files, so a name not yet on disk is allowed.
        return ShowFileDialog(new OpenFileDialog { CheckFileExists = false });
    }
}

public class CommonSaveFileDialog : CommonFileDialog
{
    protected override bool? Show() => ShowFileDialog(new SaveFileDialog());
}
