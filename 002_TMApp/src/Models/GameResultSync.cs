/*
 * Carries a game result and an auto-referee flag along with a Status. The Status setter raises
 * PropertyChanged through SetProperty and then resets the field to Invalid, so assigning the same
 * status again still notifies.
 */
using Prism.Mvvm;

namespace TMApp.Models
{
    public class GameResultSync : BindableBase, IGameResultSync
    {
        public IGameResult GameResult
        {
            get; set;
        }
        public bool AutoSetReferee
        {
            get;set;
        }
        public GameStatus Status
        {
            get
            {
                // After any assignment this reads Invalid, because the setter clears the field.
                return this.status;
            }

            set
            {
                SetProperty(ref this.status, value);
                // 都度状態変更イベントを充てるため強制クリア
                this.status = GameStatus.Invalid;
            }
        }
        private GameStatus status = GameStatus.Invalid;
    }
}
