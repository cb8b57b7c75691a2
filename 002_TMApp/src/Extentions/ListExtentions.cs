/*
 * Adds two List helpers: a random reorder and a filter for boxes with no player yet, optionally
 * within one group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMApp.Models;

namespace TMApp.Extentions
{
	/// <summary>
	/// Listの拡張メソッド
	/// </summary>
	public static class ListExtentions
	{
		/// <summary>
		/// 要素を無作為に並べ替えた新しいListを返す
		/// </summary>
		public static List<T> Shuffle<T>(this List<T> list)
		{
			// The caller's list is left as is; a new list sorted by one random key per element is
			// returned.
			return list.OrderBy(_ => Random.Shared.Next()).ToList();
		}

		/// <summary>
		/// まだ選手が配置されていないBOXを返す（組の指定があればその組のみ）
		/// </summary>
		/// <param name="boxDatas">BOXデータ一覧</param>
		/// <param name="kumi">組</param>
		public static List<IBoxData> UnPlaced(this List<IBoxData> boxDatas, int? kumi = null)
		{
			// With kumi 2, only unplaced boxes of group 2 are kept; with null, those of every
			// group.
			return boxDatas.Where(x => x.PlayerNo == Consts.PlayerNotSet && (kumi == null || x.Kumi == kumi)).ToList();
		}
	}
}
