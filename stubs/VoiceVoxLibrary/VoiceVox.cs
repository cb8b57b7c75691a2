// Stand-in for VoiceVoxLibrary, which no registry serves, and for the VOICEVOX engine it talks to:
// only the members that 003_SpeakCtrl and 004_SpeakCtrlRpc call. The engine is not rebuilt: it
// offers a few fixed speakers with styles, and a play makes no sound but reports Playing, then
// Stopped and PlaybackCompleted after a time that grows with the text.
using NAudio.Wave;

namespace VoiceVoxLibrary;

/// <summary>A style of a speaker; its id is what a play is given.</summary>
public class VoiceVoxStyleInfo
{
    public string name { get; set; }

    public int id { get; set; }
}

/// <summary>A speaker of the engine with its styles.</summary>
public interface IVoiceVoxSpeakerInfo
{
    string name { get; }

    List<VoiceVoxStyleInfo> styles { get; }
}

public class VoiceVoxSpeakerInfo : IVoiceVoxSpeakerInfo
{
    public string name { get; set; }

    public List<VoiceVoxStyleInfo> styles { get; set; } = [];
}

/// <summary>Starts and ends the engine, and lists its speakers.</summary>
public interface IVoicevoxEngineService
{
    Task InitializeAsync();

    Task ReleaseAsync();

    bool IsEngineManagerRunning();

    Task<List<IVoiceVoxSpeakerInfo>> GetSpeakersAsync();
}

/// <summary>
/// The engine runs from InitializeAsync to ReleaseAsync in the process that started it; other
/// processes see it running through a named mutex, as they would see the engine's own process.
/// </summary>
public class VoicevoxEngineService : IVoicevoxEngineService
{
    private const string EngineName = "VoiceVoxLibrary.Engine";

    private Mutex engine;

    public Task InitializeAsync()
    {
        engine ??= new Mutex(false, EngineName);
        return Task.CompletedTask;
    }

    public Task ReleaseAsync()
    {
        engine?.Dispose();
        engine = null;
        return Task.CompletedTask;
    }

    public bool IsEngineManagerRunning()
    {
        if (!Mutex.TryOpenExisting(EngineName, out var running))
        {
            return false;
        }
        running.Dispose();
        return true;
    }

    /// <summary>The speakers, answered off the caller's thread as the engine's answer would be.</summary>
    public Task<List<IVoiceVoxSpeakerInfo>> GetSpeakersAsync() => Task.Run(() => new List<IVoiceVoxSpeakerInfo>
    {
        Speaker("話者1", ("ノーマル", 0), ("やさしく", 1)),
        Speaker("話者2", ("ノーマル", 2), ("げんき", 3), ("ささやき", 4)),
        Speaker("話者3", ("ノーマル", 5)),
    });

    private static VoiceVoxSpeakerInfo Speaker(string name, params (string Name, int Id)[] styles)
        => new() { name = name, styles = styles.Select(x => new VoiceVoxStyleInfo { name = x.Name, id = x.Id }).ToList() };
}

/// <summary>Speaks a text with a style of a speaker.</summary>
public interface IVoicevoxService
{
    event Action PlaybackCompleted;

    PlaybackState PlaybackState { get; }

    Task PlayAsync(string text, int styleId);

    void Stop();
}

public class VoicevoxService : IVoicevoxService
{
    /// <summary>How long one character of text takes to speak.</summary>
    private static readonly TimeSpan TimePerCharacter = TimeSpan.FromMilliseconds(100);

    private CancellationTokenSource playing;

    public event Action PlaybackCompleted;

    public PlaybackState PlaybackState { get; private set; } = PlaybackState.Stopped;

    /// <summary>Starts the play and returns; the end is told by PlaybackCompleted, also after Stop.</summary>
    public Task PlayAsync(string text, int styleId)
    {
        var play = new CancellationTokenSource();
        playing = play;
        PlaybackState = PlaybackState.Playing;
        Task.Delay(TimePerCharacter * text.Length, play.Token).ContinueWith(_ =>
        {
            if (playing != play)
            {
                return;
            }
            PlaybackState = PlaybackState.Stopped;
            PlaybackCompleted?.Invoke();
        });
        return Task.CompletedTask;
    }

    public void Stop() => playing?.Cancel();
}
