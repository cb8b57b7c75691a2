/*
 * Wraps one SQLite connection to the file named by the injected IDbCommon, opens it on demand and
 * unlocks it with the configured password. Query methods open the connection if needed, log the
 * SQL and reuse a single command field, so each call replaces the previous command. Transactions,
 * Close and Dispose all work on the same shared fields. DbCreate makes a new file, keys it with
 * the password, runs the table script and closes again. Query methods log and rethrow
 * SQLiteException; DbCreate and DbAlter turn it into a failure message.
 */
using ES = TMApp.Extentions.Log4netExtentions;
using log4net;
using System;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace TMApp.Models.Database
{
	/// <summary>
	/// データベース接続クラス
	/// </summary>
	public class DbConnection : IDbConnection, IDisposable
	{
		private SQLiteConnection? connection;
		private SQLiteCommand? command;
		private SQLiteTransaction? transaction;
		private readonly ILog log;
		private readonly IDbCommon dbCommon;

		/// <summary>
		/// Set only after a successful Open and cleared by Close; the query methods check it to
		/// decide whether to open first.
		/// </summary>
		private bool dbOpened = false;
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="dbCommon"></param>
		/// <param name="log"></param>
		public DbConnection(IDbCommon dbCommon, ILog log)
		{
			this.dbCommon = dbCommon;
			this.log = log;
		}
		#region DB Open / Close
		/// <summary>
		/// DB開放
		/// </summary>
		public void Open()
		{
			// DBを開いていたら何もしない
			if (dbOpened)
				return;
			try
			{
				// If opening or keying throws, dbOpened stays false, so the next call tries again.
				connection = InitializeSQLiteConnection(dbCommon);
				this.dbOpened = true;
				log.Info("DB Open");
			}
			catch (SQLiteException e)
			{
				log.Error(e.Message);
				throw;
			}
		}
		/// <summary>
		/// SQLiteConnectionの初期化（パスワード付SQLiteに対応）
		/// </summary>
		/// <param name="dbCommon"></param>
		/// <returns>SQLiteConnection</returns>
		private static SQLiteConnection InitializeSQLiteConnection(IDbCommon dbCommon)
		{
			SQLiteConnection conn = new("Data Source=" + dbCommon.DataSource);
			conn.Open();
			string passwd = dbCommon.Passwd;
			using SQLiteCommand cmd = conn.CreateCommand();
			cmd.CommandText = "SELECT quote($password);";
			_ = cmd.Parameters.AddWithValue("$password", passwd);
			var quotedPasswd = (string)cmd.ExecuteScalar();
			cmd.CommandText = "PRAGMA key = " + quotedPasswd;
			cmd.Parameters.Clear();
			_ = cmd.ExecuteNonQuery();
			return conn;
		}
		/// <summary> DBパスワード変更（現在のパスワードをDataに設定してから実行すること)
		/// </summary>
		private static void SetPassword(IDbCommon dbCommon)
		{
			using SQLiteConnection conn = new("Data Source=" + dbCommon.DataSource);
			conn.Open();
			string passwd = dbCommon.Passwd;
			using SQLiteCommand cmd = conn.CreateCommand();
			cmd.CommandText = "SELECT quote($password);";
			_ = cmd.Parameters.AddWithValue("$password", passwd);
			var quotedPasswd = (string)cmd.ExecuteScalar();
			// Uses the same quoting as above, but rekey sets or changes the file's password; it
			// opens and closes its own connection and never touches the connection field.
			cmd.CommandText = $"PRAGMA rekey = {quotedPasswd}";
			cmd.Parameters.Clear();
			_ = cmd.ExecuteNonQuery();
			conn.Close();
		}

		/// <summary>
		/// DB閉鎖
		/// </summary>
		public void Close()
		{
			// Close leaves the transaction field as it is; only Dispose releases it.
			connection?.Close();
			connection?.Dispose();
			connection = null;
			command?.Dispose();
			command = null;
			dbOpened = false;
			log.Info("DB Close");
		}
		#region transaction Begin / Commit / RollBack
		/// <summary>
		/// Transaction開始
		/// </summary>
		public void BeginTransaction()
		{
			// With no open connection the transaction stays null and Commit and RollBack do
			// nothing, so Open or a query must come first.
			transaction = connection?.BeginTransaction();
		}
		/// <summary>
		/// Transaction Commit
		/// </summary>
		public void Commit()
		{
			// The field keeps the finished transaction until the next BeginTransaction or Dispose.
			transaction?.Commit();
		}
		/// <summary>
		/// Transaction RollBack
		/// </summary>
		public void RollBack()
		{
			transaction?.Rollback();
		}
		#endregion

		#endregion

		#region 更新処理実行
		/// <summary>
		/// クエリ実行(インサート文、アップデート文、デリート文など)
		/// </summary>
		/// <param name="sql">クエリ文</param>
		[ExcludeFromCodeCoverage]
		public int ExecQuery(string sql)
		{
			try
			{
				if (dbOpened == false)
				{
					Open();
				}
				ES.OutputSQL(log, sql);
				// The connection stays open after the call, so later calls reuse it until Close.
				command = connection!.CreateCommand();
				command.CommandText = sql;

				return command.ExecuteNonQuery();
			}
			catch (SQLiteException e)
			{
				ES.OutputException(log, "ExecQuery Error", e.Message);
				log.Error(e);
				throw;
			}
		}
		/// <summary>
		/// クエリ実行(インサート文、アップデート文、デリート文など)
		/// </summary>
		/// <param name="sql">クエリ文</param>
		/// <param name="parameters">パラメータ配列</param>
		/// <returns>影響を受けた行数</returns>
		[ExcludeFromCodeCoverage]
		public int ExecQuery(string sql, SQLiteParameter[]? parameters)
		{
			try
			{
				ES.OutputSQL(log, sql, parameters);
				if (dbOpened == false)
				{
					Open();
				}
				command = connection!.CreateCommand();
				command.CommandText = sql;
				command.Parameters.Clear();
				// No null check is made here, unlike the SelectData overload, so callers pass an
				// array, which may be empty.
				command.Parameters.AddRange(parameters!);

				return command.ExecuteNonQuery();
			}
			catch (SQLiteException e)
			{
				ES.OutputException(log, "ExecQuery(2) Error", e.Message);
				log.Error(e);
				throw;
			}
		}

		/// <summary>
		/// クエリ実行(セレクト文)
		/// </summary>
		/// <param name="sql">クエリ文</param>
		/// <returns>SQLiteDataReader</returns>
		[ExcludeFromCodeCoverage]
		public SQLiteDataReader SelectData(string sql)
		{
			try
			{
				ES.OutputSQL(log, sql);
				if (dbOpened == false)
				{
					Open();
				}
				command = connection!.CreateCommand();
				command.CommandText = sql;
				// The reader reads through the shared open connection, so callers must finish with
				// it before Close.
				return command.ExecuteReader();
			}
			catch (SQLiteException e)
			{
				ES.OutputException(log, "SelectData Error", e.Message);
				log.Error(e);
				throw;
			}
		}
		/// <summary>
		/// クエリ実行(セレクト文)
		/// </summary>
		/// <param name="sql">クエリ文</param>
		/// <param name="parameters">パラメータ配列</param>
		/// <returns>SQLiteDataReader</returns>
		[ExcludeFromCodeCoverage]
		public SQLiteDataReader SelectData(string sql, SQLiteParameter[]? parameters)
		{
			try
			{
				ES.OutputSQL(log, sql, parameters);
				if (dbOpened == false)
				{
					Open();
				}
				command = connection!.CreateCommand();
				command.CommandText = sql;
				command.Parameters.Clear();
				if (parameters != null)
				{
					command.Parameters.AddRange(parameters);
				}
				return command.ExecuteReader();
			}
			catch (SQLiteException e)
			{
				ES.OutputException(log, "SelectData(2) Error", e.Message);
				log.Error(e);
				throw;
			}
		}
		#endregion

		#region データベースの操作

		/// <summary>
		/// データファイル新規作成処理
		/// </summary>
		/// <param name="path">ファイルパス</param>
		/// <param name="createTable">実行クエリ</param>
		/// <returns>(処理結果, メッセージ)</returns>
		public (bool Result, string Message) DbCreate(string path, string createTable)
		{
			try
			{
				// Checks the ReadOnly attribute of the target folder; if the folder is read-only,
				// a failure message is returned and no file is created.
				var att = File.GetAttributes(Path.GetDirectoryName(path));
				if ((att & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					return (false, TMApp.Properties.Resources.DirectoryReadOnly);
				}
				// Drops the current connection before the new file is created.
				Close();
				SQLiteConnection.CreateFile(path);
				// DBパスワード変更
				SetPassword(dbCommon);
				// ExecQuery reopens through Open, which keys the connection with the password just
				// set.
				ExecQuery(createTable);
#pragma warning disable S3265
				return (true, TMApp.Properties.Resources.DataFileCreateInfo);
#pragma warning restore S3265
			}
			catch (SQLiteException e)
			{
				log.Error(e);
#pragma warning disable S3265
				return (false, TMApp.Properties.Resources.DataFileCreateErr);
#pragma warning restore S3265
			}
			finally
			{
				// Runs on success, on failure and on the read-only return, leaving the object
				// closed so the next query reopens it.
				Close();
			}
		}
		/// <summary>
		/// データファイルテーブル変更処理
		/// </summary>
		/// <param name="alterTable">実行クエリ</param>
		/// <returns>処理結果, メッセージ</returns>
		public (bool Result, string Message) DbAlter(string alterTable)
		{
			try
			{
				// Runs on the current connection, opening it if needed, and leaves it open; errors
				// other than SQLiteException propagate.
				ExecQuery(alterTable);
				return (true, TMApp.Properties.Resources.DataFileAlterInfo);
			}
			catch (SQLiteException e)
			{
				log.Error(e);
				return (false, TMApp.Properties.Resources.DataFileAlterErr);
			}
		}
		#endregion
		/// <summary>
		/// 解放処理
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// 解放処理
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// Only managed fields are released, so a call with disposing false does nothing.
			if (disposing)
			{
				command?.Dispose();
				command = null;
				connection?.Close();
				connection?.Dispose();
				connection = null;
				transaction?.Dispose();
				transaction = null;
				log.Info("DB Connection Dispose");
			}
		}
	}
}
