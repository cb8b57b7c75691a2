/*
 * Turns WPF user controls into a fixed document and either shows it in a preview window or sends
 * it to the default printer, depending on AppStatus.PrintPreview. The caller sets page size,
 * orientation and PrintViewClassName first. PrintCommon copies size and orientation into the
 * shared print ticket, and MakePrintDocument creates one new instance of the named control for
 * each page. The ticket and document are fields, so pages added by one call stay in the document
 * for later calls on the same instance.
 */
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Markup;
using System.Windows.Xps;
using TMApp.ViewModels;
using Unity;

namespace TMApp.Models.Print
{
	/// <summary>
	/// プレビュー・出力クラス
	/// </summary>
	public class ViewToPrint : IViewToPrint
	{
		/// <summary>
		/// 印刷サイズ
		/// </summary>
		public PageMediaSizeName PageMediaSizeName { set; get; } = PageMediaSizeName.ISOA4;
		/// <summary>
		/// 印刷方向
		/// </summary>
		public PageOrientation PageOrientation { set; get; } = PageOrientation.Portrait;
		/// <summary>
		/// アプリケーション状態保持
		/// </summary>
		[Dependency]
		public IAppStatus? AppStatus { set; get; }
		/// <summary>
		/// 選択情報
		/// </summary>
		[Dependency]
		public ITmSelect? TmSelect { set; get; }

		/// <summary>
		/// Shared by PrintCommon, RunPrint and the ticket handler, so the job goes out with the
		/// size and orientation set on this object.
		/// </summary>
		private readonly PrintTicket ticket = new();
		private readonly FixedDocument fixedDoc = new();

		#region OK1印刷処理
		/// <summary>
		/// 対戦カード印刷
		/// </summary>
		public void PrintVsCard()
		{
			try
			{
				PrintCommon();
				MakePrintDocument();
				if (AppStatus!.PrintPreview)
					RunPreview(fixedDoc);
				else
					RunPrint(fixedDoc);
			}
			catch (Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// トーナメント印刷
		/// </summary>
		[ExcludeFromCodeCoverage]
		public void PrintTournament()
		{
			try
			{
				PrintVsCard();
			}
			catch (Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// トーナメント印刷
		/// </summary>
		public void PrintTournament(List<KumiList> list)
		{
			// A null list returns without adding pages or printing.
			if (null == list) return;
			try
			{
				PrintCommon();
				foreach (KumiList kumi in list)
				{
					// Sets the shared selection's Kumi before each page is built; int.Parse throws
					// FormatException on non-numeric Kumi text, and then nothing is shown or
					// printed.
					TmSelect!.Kumi = int.Parse(kumi.Kumi, System.Globalization.CultureInfo.CurrentCulture);
					MakePrintDocument();
				}
				if (AppStatus!.PrintPreview)
					RunPreview(fixedDoc);
				else
					RunPrint(fixedDoc);
			}
			catch (Exception)
			{
				throw;
			}
		}
		#endregion

		#region 出力共通
		/// <summary>
		/// 出力共通処理
		/// </summary>
		private void PrintCommon()
		{
			if (string.IsNullOrEmpty(PrintViewClassName))
			{
				throw new Exception("PrintView Not Set");
			}
			ticket.PageMediaSize = new PageMediaSize(PageMediaSizeName);
			ticket.PageOrientation = PageOrientation;
			fixedDoc.PrintTicket = ticket;
		}
		/// <summary>
		/// 印刷ドキュメント生成処理
		/// </summary>
		private void MakePrintDocument()
		{
			// Type.GetType without an assembly name finds types only in the calling assembly or
			// the core library. The control needs an explicit Width and Height because they size
			// the page.
			var userControl = Activator.CreateInstance(Type.GetType(PrintViewClassName!)!) as UserControl;
			PageContent pc = new();
			var fpc = new FixedPage()
			{
				Height = userControl!.Height,
				Width = userControl.Width
			};
			var printArea = new Size(userControl.Width, userControl.Height);
			// Measure and Arrange lay the page out at the control's size before the control is
			// added to it.
			fpc.Measure(printArea);
			fpc.Arrange(new Rect(new Point(), printArea));
			fpc.UpdateLayout();
			fpc.Children.Add(userControl);
			((IAddChild)pc).AddChild(fpc);
			fixedDoc.Pages.Add(pc);
		}

		/// <summary>
		/// 印刷指定 Viewを厳密に指定するなら型指定
		/// </summary>
		public string? PrintViewClassName { set; get; }
		#endregion

		#region プレビュー処理
		/// <summary>
		/// プレビュー処理
		/// </summary>
		/// <param name="fixedDoc">ドキュメント</param>
		[ExcludeFromCodeCoverage]
		private static void RunPreview(FixedDocument fixedDoc)
		{
			DocumentViewer viewer = new()
			{
				Document = fixedDoc,
				HorizontalAlignment = HorizontalAlignment.Left,
				VerticalAlignment = VerticalAlignment.Top,
				Margin = new Thickness(0, 0, 0, 0),
			};
			// ShowDialog blocks until the preview window is closed.
			_ = new Window
			{
				Title = Consts.AppName,
				Content = viewer
			}.ShowDialog();
		}
		#endregion

		#region 印刷処理
		/// <summary>
		/// 印刷処理
		/// </summary>
		/// <param name="fixedDoc">ドキュメント</param>
		[ExcludeFromCodeCoverage]
		private void RunPrint(FixedDocument fixedDoc)
		{
			using LocalPrintServer printServer = new();
			using PrintQueue printQueue = printServer.DefaultPrintQueue;
			// Writes to the default print queue of the local print server.
			XpsDocumentWriter xpsWriter = PrintQueue.CreateXpsDocumentWriter(printQueue);
			xpsWriter.WritingPrintTicketRequired += new WritingPrintTicketRequiredEventHandler(WritingPrintTicketRequired);
			xpsWriter.Write(fixedDoc, ticket);
		}
		/// <summary>
		/// 印刷チケット設定用ハンドラ
		/// </summary>
		[ExcludeFromCodeCoverage]
		private void WritingPrintTicketRequired(object? sender, WritingPrintTicketRequiredEventArgs e)
		{
			// Hands back the same ticket whenever the writer asks for one, so the page settings
			// reach the printer.
			e.CurrentPrintTicket = ticket;
		}
		#endregion
	}
}
