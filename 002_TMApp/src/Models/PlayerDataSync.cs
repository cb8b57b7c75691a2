/*
 * Holds two flags behind change notification, and DataSync works as a pulse rather than a stored
 * state.
 */
using Prism.Commands;
using Prism.Mvvm;

namespace TMApp.Models
{
    public class PlayerDataSync : BindableBase, IPlayerDataSync
    {
        private bool dataSync;
        public bool DataSync { get => dataSync;
            set
            {
                this.SetProperty(ref dataSync, value);
                // The field is reset right after notification, so the getter always reads false;
                // assigning true therefore always notifies, and assigning false never does.
                dataSync = false;
            }
        }
        public bool CsvOutputPlayoffSelect { get; set; }
    }
}
