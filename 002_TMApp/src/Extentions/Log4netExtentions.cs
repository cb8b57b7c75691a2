using System;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.CompilerServices;
using log4net;

namespace TMApp.Extentions
{
	/// <summary>
	/// log4net出力の拡張メソッド
	/// </summary>
	public static class Log4netExtentions
	{
		/// <summary>
		/// 実行するSQLの出力
		/// </summary>
		/// <param name="log">ログ</param>
		/// <param name="sql">クエリ文</param>
		public static void OutputSQL(ILog log, string sql)
		{
			log?.Debug($"SQL : {sql}");
		}

		/// <summary>
		/// 実行するSQLとパラメータ値の出力
		/// </summary>
		/// <param name="log">ログ</param>
		/// <param name="sql">クエリ文</param>
		/// <param name="parameters">パラメータ配列</param>
		public static void OutputSQL(ILog log, string sql, SQLiteParameter[] parameters)
		{
			OutputSQL(log, sql);
			if (parameters == null) return;
			log?.Debug("Parameters : " + string.Join(", ", parameters.Select(p => $"{p.ParameterName}={p.Value}")));
		}

		/// <summary>
		/// 例外内容の出力
		/// </summary>
		/// <param name="log">ログ</param>
		/// <param name="title">タイトル</param>
		/// <param name="message">メッセージ</param>
		public static void OutputException(ILog log, string title, string message)
		{
			log?.Error($"{title} : {message}");
		}

		/// <summary>
		/// メソッド開始の出力
		/// </summary>
		/// <param name="log">ログ</param>
		/// <param name="methodName">メソッド名</param>
		public static void MethodStart(this ILog log, [CallerMemberName] string methodName = "")
		{
			log?.Info($"{methodName} Start.");
		}

		/// <summary>
		/// 例外の詳細(メッセージとスタックトレース)の出力
		/// </summary>
		/// <param name="log">ログ</param>
		/// <param name="ex">例外</param>
		public static void ErrorExt(this ILog log, Exception ex)
		{
			log?.Error(ex.Message, ex);
		}
	}
}
