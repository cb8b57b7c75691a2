/*
 * Serves the two gRPC calls a client uses to drive speech. AddSpeak copies the request into the
 * shared ISpeakCtrlSync from the container, then raises ServerSync.DialogVisibility, which the
 * main window view model turns into showing or notifying the status dialog. ShutDown sets
 * ServerSync.ServerShutDown, which the main window turns into its close sequence. Both reply with
 * AddSpeakRtn, whose ReturnCode is false only when copying the request throws.
 */
using log4net;
using SpeakCtrl.Models;
using SpeakCtrlRpc.Models;
using Prism.Dialogs;
using Prism.Ioc;
using SpeakCtrlRpcService;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Unity;
using System;
using System.Threading.Tasks;

namespace SpeakCtrlRpc
{
    public class SpeakCtrlService : SpeakCtrlRpcService.SpeakCtrlRpc.SpeakCtrlRpcBase
    {
        // 必要なオブジェクト情報を定義
        [Dependency] public ILog Log { get; set; }
        [Dependency] public IDialogService DialogService { get; set; }
        [Dependency] public IContainerProvider Container { get; set; }
        [Dependency] public IServerSync ServerSync { get; set; }

        public override Task<AddSpeakRtn> AddSpeak(SpeakItem request, ServerCallContext context)
        {
            Log.Info($"AddSpeak start.");
            AddSpeakRtn rtn = new AddSpeakRtn() { ReturnCode = true };
            // This resolve sits outside the try, so a failure here becomes a failed RPC rather
            // than a ReturnCode of false.
            var speakCtrlSync = Container.Resolve<ISpeakCtrlSync>();
            try
            {
                // Any speak type other than GameStart is mapped to StandBy.
                speakCtrlSync.SpeakType = request.SpeakType == SpeakCtrlRpcService.SpeakType.GameStart ? SpeakCtrl.Models.SpeakType.GameStart : SpeakCtrl.Models.SpeakType.StandBy;
                speakCtrlSync.GameNo = request.GameNo;

                speakCtrlSync.Item.Place = request.Place;
                speakCtrlSync.Item.PlaceName = request.PlaceName;
                speakCtrlSync.Wording = request.Wording;

                // Exactly two entries are copied for each name list. A request with fewer than two
                // entries throws here, and the catch turns that into ReturnCode false.
                for(int i = 0; i < 2; i++)
                {
                    speakCtrlSync.Item.TeamName[i] = request.TeamName[i];
                    speakCtrlSync.Item.FirstName[i] = request.FirstName[i];
                    speakCtrlSync.Item.LastName[i] = request.LastName[i];
                }

                // Any voice type other than VoiceVox maps to Windows.
                speakCtrlSync.VoiceType = request.VoiceType == SpeakCtrlRpcService.VoiceType.VoiceVox ? SpeakCtrl.Models.VoiceType.VoiceVox : SpeakCtrl.Models.VoiceType.Windows;
                speakCtrlSync.VoiceVoxSpeakerIdx = request.VoiceSpeakerIdx;
                speakCtrlSync.VoiceVoxSpeakerStyleIdx = request.VoiceSpeakerStyleIdx; 

                // This is set only after every field is copied, because the change notification
                // makes the view model read this shared speak state.
                ServerSync.DialogVisibility = true;

                return Task.FromResult(rtn);
            }
            catch(Exception ex)
            {
                Log.Error(ex);
                rtn.ReturnCode = false;
                return Task.FromResult(rtn);
            }
        }

        public override Task<AddSpeakRtn> ShutDown(Empty request, ServerCallContext context)
        {
            // The reply goes back at once; closing the window and stopping the server happen
            // later, driven by the change notification.
            ServerSync.ServerShutDown = true;
            return Task.FromResult(new AddSpeakRtn() { ReturnCode = true });
        }
    }
}
