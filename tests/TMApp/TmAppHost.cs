using System.Xml;
using System.Xml.Serialization;
using log4net;
using Prism.Ioc;
using TMApp.Models;
using TMApp.Models.Database;
using Unity;
using Xunit;

namespace Tests.TMApp;

/// <summary>
/// TM-APP's model layer in a Unity container registered as the program registers it (shared state
/// as singletons, data items new per resolve, the embedded tournament.xml read as the start reads
/// it), working on data files in a temp folder.
/// </summary>
internal sealed class TmAppHost : IDisposable
{
    static readonly TournamentInfo Info = ReadTournamentInfo();

    static TournamentInfo ReadTournamentInfo()
    {
        using var stream = typeof(Consts).Assembly.GetManifestResourceStream("TMApp.Resources.tournament.xml")!;
        using var reader = XmlReader.Create(new StreamReader(stream), new XmlReaderSettings { CheckCharacters = false });
        return (TournamentInfo)new XmlSerializer(typeof(TournamentInfo)).Deserialize(reader)!;
    }

    public IUnityContainer Container { get; } = new UnityContainer();

    public string Folder { get; } = Directory.CreateTempSubdirectory("tmapp-tests-").FullName;

    public TmAppHost()
    {
        Container.RegisterInstance<ILog>(LogManager.GetLogger(typeof(TmAppHost)));
        Container.RegisterInstance(Info);
        Container.RegisterInstance<IContainerProvider>(new Provider(Container));
        Container.RegisterInstance(new AppSettings());
        Container.RegisterSingleton<IDbCommon, DbCommon>();
        Container.RegisterSingleton<IDbConnection, DbConnection>();
        Container.RegisterSingleton<IAppStatus, AppStatus>();
        Container.RegisterSingleton<IBaseSetting, BaseSetting>();
        Container.RegisterSingleton<IAppStatusMethod, AppStatusMethod>();
        Container.RegisterSingleton<IBaseSettingMethod, BaseSettingMethod>();
        Container.RegisterSingleton<IDbVersionMethod, DbVersionMethod>();
        Container.RegisterSingleton<IBoxDataMethod, BoxDataMethod>();
        Container.RegisterSingleton<IPlayerDataMethod, PlayerDataMethod>();
        Container.RegisterSingleton<IPlayerLankMethod, PlayerLankMethod>();
        Container.RegisterSingleton<IGameResultMethod, GameResultMethod>();
        Container.RegisterType<IPlayerData, PlayerData>();
        Container.RegisterType<IPlayerLank, PlayerLank>();
        Container.RegisterType<IBoxData, BoxData>();
        Container.RegisterType<IGameResult, GameResult>();
        Container.RegisterType<IGameResultDtl, GameResultDtl>();
        Container.RegisterType<IW1BoxData, W1BoxData>();
        // The start copies the password from tournament.xml's DbInfo; plain SQLite takes "".
        Get<IDbCommon>().Passwd = "";
    }

    public T Get<T>() => Container.Resolve<T>();

    sealed class Provider(IUnityContainer container) : IContainerProvider
    {
        public object Resolve(Type type) => container.Resolve(type);
        public object Resolve(Type type, string name) => container.Resolve(type, name);
    }

    /// <summary>The text of one of the program's embedded SQL scripts.</summary>
    public static string Script(string name)
    {
        using var stream = typeof(Consts).Assembly.GetManifestResourceStream($"TMApp.Resources.{name}")!;
        return new StreamReader(stream).ReadToEnd();
    }

    /// <summary>
    /// Creates a data file as the "new" command does: DbCreate with the create script, then the
    /// default base settings saved.
    /// </summary>
    public string NewFile(string name = "data.tmapp")
    {
        var path = Path.Combine(Folder, name);
        Get<IAppStatusMethod>().DbClose();
        Get<IDbCommon>().DataSource = path;
        var (result, message) = Get<IDbConnection>().DbCreate(path, Script("TM-App-TableCreate.sql"));
        Assert.True(result, message);
        Get<IAppStatusMethod>().GetValue(Get<IAppStatus>());
        var setting = Get<IBaseSetting>();
        Get<IBaseSettingMethod>().GetBaseSetting(setting);
        setting.GameName = "";
        setting.HoleName = "";
        setting.FromDay = DateTime.Now;
        setting.ToDay = DateTime.Now;
        setting.Groups = 1;
        setting.GameFormat = "2S";
        setting.GameMatchOrder = GameMatchOrderPriority.GameNumber;
        setting.Remaining = 1;
        setting.Playoff = PlayoffStatus.No;
        setting.UseClass = UseClassStatus.NotUse;
        setting.PlaceName = "テーブル";
        Get<IBaseSettingMethod>().SaveValue(setting);
        return path;
    }

    /// <summary>
    /// Opens a data file as the "open" command does (without its licence check, which unlicensed
    /// refuses formats beyond 2S and 4S): base settings read, the version checked, an older file upgraded
    /// by the alter script, the app status read. False when the file is of a newer version.
    /// </summary>
    public bool Open(string path)
    {
        Get<IBaseSettingMethod>().DatabaseClose();
        Get<IDbCommon>().DataSource = path;
        Get<IBaseSettingMethod>().GetBaseSetting(Get<IBaseSetting>());
        var version = Get<IDbVersionMethod>();
        if (!version.DbVersionCheck(Consts.DbVersion))
        {
            if (!version.DbVersionCheckBefore(Consts.DbVersion)) return false;
            var (result, message) = Get<IDbConnection>().DbAlter(Script("TM-App-TableAlter.sql"));
            Assert.True(result, message);
        }
        Get<IAppStatusMethod>().GetValue(Get<IAppStatus>());
        return true;
    }

    public void Dispose()
    {
        Container.Dispose();
        Directory.Delete(Folder, true);
    }
}
