using System.Resources;
using log4net;
using NAudio.Wave;
using Prism.Dialogs;
using Prism.Ioc;
using SpeakCtrl.Methods;
using SpeakCtrl.Models;
using Unity;
using VoiceVoxLibrary;

namespace Tests.SpeakCtrl;

/// <summary>
/// The SpeakCtrl module's models and view models in a Unity container registered as the module
/// registers them, with the stand-in engine, recording players and a dialog service that answers
/// as the test says; the settings file goes to a temp folder.
/// </summary>
internal sealed class SpeakCtrlHost : IContainerProvider, IDisposable
{
    public IUnityContainer Container { get; } = new UnityContainer();

    public string Folder { get; } = Directory.CreateTempSubdirectory("speakctrl-tests-").FullName;

    public RecordingDialogs Dialogs { get; } = new();

    public RecordingSpeechPlayer SpeechPlayer { get; } = new();

    public RecordingVoicevox Voicevox { get; } = new();

    public SpeakCtrlHost()
    {
        Container.RegisterInstance<ILog>(LogManager.GetLogger(typeof(SpeakCtrlHost)));
        Container.RegisterInstance<IContainerProvider>(this);
        Container.RegisterInstance<IDialogService>(Dialogs);
        Container.RegisterInstance<ISpeechPlayer>(SpeechPlayer);
        Container.RegisterInstance<IVoicevoxService>(Voicevox);
        Container.RegisterType<ISpeakCtrlInfo, SpeakCtrlInfo>();
        Container.RegisterType<ISpeakCtrlItem, SpeakCtrlItem>();
        Container.RegisterSingleton<ISpeakCtrlSync, SpeakCtrlSync>();
        Container.RegisterType<ISpeakCtrlStatus, SpeakCtrlStatus>();
        Container.RegisterType<ISpeakCtrlSettingsMethod, SpeakCtrlSettingsMethod>();
        Container.RegisterSingleton<IVoicevoxEngineService, VoicevoxEngineService>();
    }

    public T Get<T>() => Container.Resolve<T>();

    public object Resolve(Type type) => Container.Resolve(type);

    public object Resolve(Type type, string name) => Container.Resolve(type, name);

    /// <summary>A text of the module's resources.</summary>
    public static string Resource(string name)
        => new ResourceManager("SpeakCtrl.Properties.Resources", typeof(SpeakCtrlSettingsMethod).Assembly).GetString(name);

    /// <summary>
    /// Waits until the condition holds, at most 5 seconds, without holding the test's thread: the
    /// code under test continues on it.
    /// </summary>
    public static async Task Until(Func<bool> condition)
    {
        var end = DateTime.Now.AddSeconds(5);
        while (!condition())
        {
            if (DateTime.Now > end) throw new TimeoutException();
            await Task.Delay(20);
        }
    }

    public void Dispose() => Directory.Delete(Folder, true);
}

/// <summary>Records the dialogs shown and answers them with Answer (OK by default).</summary>
internal sealed class RecordingDialogs : IDialogService
{
    public List<(string Name, IDialogParameters Parameters)> Shown { get; } = [];

    public Func<string, IDialogResult> Answer { get; set; } = _ => new DialogResult(ButtonResult.OK);

    public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
    {
        Shown.Add((name, parameters));
        callback(Answer(name));
    }

    public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback) => ShowDialog(name, parameters, callback);
}

/// <summary>Records what it is told to speak; a play never ends by itself.</summary>
internal sealed class RecordingSpeechPlayer : ISpeechPlayer
{
    public List<(string Text, string Pitch, string Rate)> Played { get; } = [];

    public int Stops { get; private set; }

    public event Action PlaybackCompleted { add { } remove { } }

    public PlaybackState PlaybackState => PlaybackState.Stopped;

    public Task PlayAsync(string text, string pitch = "+10%", string rate = "+10%")
    {
        lock (Played) Played.Add((text, pitch, rate));
        return Task.CompletedTask;
    }

    public void Stop() => Stops++;
}

/// <summary>Records the texts and style ids it is told to speak; a play never ends by itself.</summary>
internal sealed class RecordingVoicevox : IVoicevoxService
{
    public List<(string Text, int StyleId)> Played { get; } = [];

    public int Stops { get; private set; }

    public event Action PlaybackCompleted { add { } remove { } }

    public PlaybackState PlaybackState => PlaybackState.Stopped;

    public Task PlayAsync(string text, int styleId)
    {
        lock (Played) Played.Add((text, styleId));
        return Task.CompletedTask;
    }

    public void Stop() => Stops++;
}
