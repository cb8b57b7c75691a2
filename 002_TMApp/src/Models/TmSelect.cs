using Prism.Mvvm;

namespace TMApp.Models
{
	/// <summary>
	/// モニター設定
	/// </summary>
	public class TmSelect : BindableBase, ITmSelect
	{
		/// <summary>
		/// Setting Kumi raises change notification through SetProperty.
		/// </summary>
		private int kumi;

		/// <summary>
		/// 組
		/// </summary>
		public int Kumi
		{
			get { return kumi; }
			set => SetProperty(ref kumi, value);
		}
		/// <summary>
		/// 印刷対象か？
		/// </summary>
		public bool Print { get; set; } = false;
		/// <summary>
		/// 画面更新の有無
		/// </summary>
		public bool DispUpdateFlag { get; set; } = true;

		/// <summary>
		/// InitDisp and PointDisp notify on change; Print and DispUpdateFlag are plain properties
		/// and do not.
		/// </summary>
		private bool initDisp = false;
		/// <summary>
		/// 初期表示
		/// </summary>
		public bool InitDisp
		{
			get { return initDisp; }
			set => SetProperty(ref initDisp, value);
		}

		private bool pointDisp = true;
		/// <summary>
		/// 得点表示
		/// </summary>
		public bool PointDisp
		{
			get { return pointDisp; }
			set => SetProperty(ref pointDisp, value);
		}
	}
}
