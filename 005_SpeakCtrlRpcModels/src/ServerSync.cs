/*
 * Holds the three flags; Prism's SetProperty raises PropertyChanged only when the new value
 * differs from the stored one.
 */
using Prism.Mvvm;

namespace SpeakCtrlRpc.Models;

public class ServerSync : BindableBase, IServerSync
{
    private bool dialogVisibility;
    private bool serverShutDown;

    public bool DialogVisibility
    {
        get => dialogVisibility;
        set => SetProperty(ref dialogVisibility, value);
    }
    public bool ServerShutDown
    {
        get => serverShutDown;
        set => SetProperty(ref serverShutDown, value);
    }

    /// <summary>
    /// Auto-property with no SetProperty call, so changing it raises no PropertyChanged
    /// notification.
    /// </summary>
    public bool ResidentStartup
    {
        get;
        set;
    }
}
