/*
 * Three shared boolean flags, observable through INotifyPropertyChanged change notifications.
 */
using System.ComponentModel;

namespace SpeakCtrlRpc.Models;

public interface IServerSync: INotifyPropertyChanged
{
    bool DialogVisibility  {get; set; }
    bool ServerShutDown {get; set; }
    bool ResidentStartup {get; set;}
}
