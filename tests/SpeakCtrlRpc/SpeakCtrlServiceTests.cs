/*
 * Calls the gRPC speech service end to end and checks two effects. AddSpeak copies the request
 * into the shared ISpeakCtrlSync and raises DialogVisibility on IServerSync, and ShutDown raises
 * ServerShutDown. xUnit builds a new instance for each test, so each test gets its own host,
 * server, channel and change list from the constructor, and Dispose tears them down.
 */
using Grpc.Core;
using Google.Protobuf.WellKnownTypes;
using SpeakCtrl.Models;
using SpeakCtrlRpc;
using SpeakCtrlRpc.Models;
using SpeakCtrlRpcService;
using Tests.SpeakCtrl;
using Unity;
using Xunit;
using SpeakType = SpeakCtrl.Models.SpeakType;
using VoiceType = SpeakCtrl.Models.VoiceType;

namespace Tests.SpeakCtrlRpc;

/// <summary>
/// The speech service's calls as TM-APP makes them: SpeakCtrlService, built by a Unity container
/// registered as the App and SpeakCtrlModule register it (one shared ISpeakCtrlSync and
/// IServerSync), bound to a Grpc.Core server on a free port of 127.0.0.1 and called through the
/// generated client.
/// </summary>
public sealed class SpeakCtrlServiceTests : IDisposable
{
    private readonly SpeakCtrlHost host = new();
    private readonly ServerSync serverSync = new();
    /// <summary>
    /// Holds the names of the IServerSync properties raised, in order. The asserts compare the
    /// whole list, so any extra notification fails them.
    /// </summary>
    private readonly List<string> serverSyncChanges = [];
    private readonly Server server;
    private readonly Channel channel;
    private readonly SpeakCtrlRpcService.SpeakCtrlRpc.SpeakCtrlRpcClient client;

    public SpeakCtrlServiceTests()
    {
        // The test's own ServerSync instance is registered, so the service and the asserts observe
        // the same object.
        host.Container.RegisterInstance<IServerSync>(serverSync);
        host.Container.RegisterSingleton<SpeakCtrlService>();
        serverSync.PropertyChanged += (s, e) => serverSyncChanges.Add(e.PropertyName);
        server = new Server
        {
            Services = { SpeakCtrlRpcService.SpeakCtrlRpc.BindService(host.Get<SpeakCtrlService>()) },
            Ports = { new ServerPort("127.0.0.1", ServerPort.PickUnused, ServerCredentials.Insecure) },
        };
        server.Start();
        channel = new Channel("127.0.0.1", server.Ports.Single().BoundPort, ChannelCredentials.Insecure);
        client = new(channel);
    }

    /// <summary>
    /// Builds a game-start request for game 12 at place 3 with VOICEVOX speaker 1, style 2. Only
    /// the last names vary, so the two AddSpeak tests differ only in how many names they send.
    /// </summary>
    private static SpeakItem Item(params string[] lastNames) => new()
    {
        SpeakType = SpeakCtrlRpcService.SpeakType.GameStart,
        GameNo = 12,
        Place = "3",
        PlaceName = "テーブル",
        Wording = "{0}{1}{2}",
        TeamName = { "チームＡ", "チームＢ" },
        LastName = { lastNames },
        FirstName = { "タロウ", "イチロウ" },
        VoiceType = SpeakCtrlRpcService.VoiceType.VoiceVox,
        VoiceSpeakerIdx = 1,
        VoiceSpeakerStyleIdx = 2,
    };

    [Fact]
    public async Task AddSpeakFillsTheSharedCallAndAsksForTheCallList()
    {
        var rtn = await client.AddSpeakAsync(Item("ヤマダ", "タナカ"));

        var sync = host.Get<ISpeakCtrlSync>();
        Assert.True(rtn.ReturnCode);
        Assert.Equal((SpeakType.GameStart, 12, "3", "テーブル", "{0}{1}{2}"),
            (sync.SpeakType, sync.GameNo, sync.Item.Place, sync.Item.PlaceName, sync.Wording));
        Assert.Equal(["チームＡ", "チームＢ", "ヤマダ", "タナカ", "タロウ", "イチロウ"],
            [.. sync.Item.TeamName, .. sync.Item.LastName, .. sync.Item.FirstName]);
        Assert.Equal((VoiceType.VoiceVox, 1, 2), (sync.VoiceType, sync.VoiceVoxSpeakerIdx, sync.VoiceVoxSpeakerStyleIdx));
        // A valid request raises only DialogVisibility.
        Assert.Equal([nameof(IServerSync.DialogVisibility)], serverSyncChanges);
    }

    [Fact]
    public async Task AddSpeakWithFewerThanTwoNamesFails()
    {
        // With a single last name the call returns ReturnCode false and the dialog is not made
        // visible.
        var rtn = await client.AddSpeakAsync(Item("ヤマダ"));

        Assert.False(rtn.ReturnCode);
        Assert.False(serverSync.DialogVisibility);
    }

    [Fact]
    public async Task ShutDownAsksTheProgramToClose()
    {
        var rtn = await client.ShutDownAsync(new Empty());

        Assert.True(rtn.ReturnCode);
        Assert.Equal([nameof(IServerSync.ServerShutDown)], serverSyncChanges);
    }

    public void Dispose()
    {
        // The channel is shut down before the server, then the host is disposed. Wait blocks until
        // each shutdown has finished.
        channel.ShutdownAsync().Wait();
        server.ShutdownAsync().Wait();
        host.Dispose();
    }
}
