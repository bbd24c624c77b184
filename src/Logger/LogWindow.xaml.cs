/*
 * Shows log messages in a window as a sliding view over every message kept in a file-backed store.
 * At most about 19,000 lines are shown at once, as Run and LineBreak pairs in one paragraph, and
 * _startLine and _endLine track which store lines are shown. Each new message is written to the
 * store first. It is appended to the view only while the view reaches the newest line. Link
 * paragraphs above and below the messages page the view earlier or later, and the optimized paging
 * methods choose between editing lines in place and rebuilding the view. Command handlers save,
 * clear, find, copy and show help.
 */
using Autodesk.iLogic.Common.Utility;
using Autodesk.iLogic.Core.LogWrapper;
using Autodesk.iLogic.CommonUI.UI;
using Autodesk.iLogic.UI.Utility;
using Autodesk.iLogic.UI.Themes;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Win32;
using Autodesk.iLogic.UI.Logger.Resources;

namespace Autodesk.iLogic.UI.Logger
{
	public partial class LogWindow : WindowWithSkin
	{
		/// <summary>
		/// Created in OnSourceInitialized, once the native window exists; its Handle becomes
		/// _handle and is exposed as WindowHandle.
		/// </summary>
		private WpfWindowKeyboardHook _keyboardHook;
		private IntPtr _handle;

		public static RoutedCommand ClearCommand = new RoutedCommand();
		public static RoutedCommand CopyCommand = new RoutedCommand();

		/// <summary>
		/// Applied to a hovered link only in the light theme, by Link_MouseEnter.
		/// </summary>
		static readonly SolidColorBrush hyperlinkBrush =  new SolidColorBrush(Color.FromRgb(0, 0, 238));

		private readonly Inventor.Application _application;

        /// <summary>
        /// Set by the constructor and cleared in OnClosed; if several windows are built, the last
        /// one constructed is held here.
        /// </summary>
        internal static LogWindow Instance;

        private readonly FlowDocument _flowDoc;

		/// <summary>
		/// Kept detached and moved in and out of the document as its first block, so it is built
		/// once and reused.
		/// </summary>
		private Paragraph _showEarlierParagraph;
		private Paragraph _showLaterParagraph;
		/// <summary>
		/// Holds the shown messages; every shown message is exactly two inlines here, and the
		/// trimming methods rely on that pairing.
		/// </summary>
		private Paragraph _paragraph;

		/// <summary>
		/// Holds every logged message; the view pulls line ranges from it by store index.
		/// </summary>
		private LogWindowBackingStore _backingStore = new LogWindowBackingStore();

		/// <summary>
		/// ShowIncrement is the paging step. MaxCountToShow caps the shown lines.
		/// MaxCountToShowTolerance lets live tailing grow the view to 20,000 lines before trimming,
		/// so lines are dropped in batches of 1,000 rather than one per message.
		/// </summary>
		private const int ShowIncrement = 5_000;
		private const int MaxCountToShow = 19_000;
		private const int MaxCountToShowTolerance = 1000;
		/// <summary>
		/// The shown range is half-open: store lines _startLine up to, but not including, _endLine.
		/// </summary>
		int ShownMessageCount => _endLine - _startLine;

		private int _startLine;
		private int _endLine;
		private bool _showEarlierHyperlinkVisible;
		private bool _showLaterHyperlinkVisible;
		private readonly Thickness _zeroMargin = new Thickness(0.0);

		public LogWindow(Inventor.Application app)
		{
			_application = app;
			InitializeComponent();

			SetWindowStyle();

			LogScrollViewer.ContextMenu = LogDocument.ContextMenu;

			_flowDoc = LogDocument;

			// The link paragraphs are built before InitializeDocument, which may insert the
			// earlier-link paragraph.
			InitializeLinkParagraphs();
			InitializeDocument();

			InitializeFont();

            Instance = this;
		}

		public void UpdateTheme()
		{
			// Clearing Style first makes WPF reapply the resource even if FindResource returns the
			// same instance, since assigning an unchanged value raises no change.
			this.Style = null;
			SetWindowStyle();
		}

		private void SetWindowStyle()
		{
			this.Style = (Style) this.FindResource("SimpleWindowStyle");
		}

		public void Cleanup()
		{
			if (_backingStore != null)
			{
				_backingStore.Dispose();
				_backingStore = null;
			}
		}

		private bool _containerIsVisible = true;

		/// <summary>
		/// Once the store reports Full, messages are dropped from both store and view. While the
		/// later link is shown, a message goes only to the store; otherwise it is appended to the
		/// view.
		/// </summary>
		internal void LogMessage(string message)
		{
			if (_backingStore != null)
			{
				if (_backingStore.Full)
				{
					return;
				}
				_backingStore.LogMessage(message);
			}

			if (!ShowLaterHyperlinkVisible)
			{
				// Auto-scrolling follows the tail only while the window is visible and the user
				// has not scrolled up.
				bool doScroll = _containerIsVisible && LogScrollViewer.ScrollViewerIsAtBottom;
				if (doScroll)
				{
					void Work()
					{
						AppendMessage(message);
						if (doScroll)
						{
							ScrollToEnd();
						}
					}

					if (LoggerFactory.LogControl.BatchUpdateMode)
					{
						Work();
					}
					else
					{
						// Invoke runs Work on the UI thread and waits for it, so callers on other
						// threads do not touch the document directly.
						LogScrollViewer.Dispatcher.Invoke(Work, DispatcherPriority.Render);
					}

					// Example: at 20,000 shown lines, RemoveEarlierMessages drops the 1,000
					// oldest, leaving 19,000.
					if (ShownMessageCount >= MaxCountToShow + MaxCountToShowTolerance)
					{
						RemoveEarlierMessages();
					}
				}
				else if (ShownMessageCount < MaxCountToShow)
				{
					AppendMessage(message);
				}
				else
				{
					// The view is at the cap and not following the tail, so the message stays in
					// the store only; since _endLine is now below TotalMessageCount, the later
					// link appears.
					UpdateShowLaterHyperlinkVisible();
				}
			}
		}

		public IntPtr WindowHandle => _handle;

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			_keyboardHook = new WpfWindowKeyboardHook(this, consumeF1:true);
			_handle = _keyboardHook.Handle;
		}

		private void InitializeLinkParagraphs()
		{
			_showEarlierParagraph = new Paragraph { Margin = _zeroMargin };
			AddShowEarlierHyperlinks(_showEarlierParagraph);

			_showLaterParagraph = new Paragraph { Margin = _zeroMargin };
			AddShowLaterHyperlinks(_showLaterParagraph);
		}

		private void InitializeDocument()
    {
      // Clearing removes the link paragraphs too; the earlier link is re-added from its flag
      // before the new message paragraph so it stays first.
      _flowDoc.Blocks.Clear();

			EnsureEarlierHyperlinkVisibility();

			_flowDoc.Blocks.Add(_paragraph = new Paragraph { Margin = _zeroMargin, TextAlignment = TextAlignment.Left });
		}

		/// <summary>
		/// Makes _showEarlierParagraph the first block exactly when its flag is set; repeated calls
		/// change nothing.
		/// </summary>
		private void EnsureEarlierHyperlinkVisibility()
		{
			Block firstBlock = _flowDoc.Blocks.FirstOrDefault();
			if (_showEarlierHyperlinkVisible)
			{
				if (firstBlock == null)
				{
					_flowDoc.Blocks.Add(_showEarlierParagraph);
				}
				else if (_showEarlierParagraph != firstBlock)
				{
					_flowDoc.Blocks.InsertBefore(firstBlock, _showEarlierParagraph);
				}
			}
			else if (firstBlock == _showEarlierParagraph)
			{
				_flowDoc.Blocks.Remove(firstBlock);
			}
		}

		/// <summary>
		/// Mirror of EnsureEarlierHyperlinkVisibility for the last block and the later-link
		/// paragraph.
		/// </summary>
		private void EnsureLaterHyperlinkVisibility()
		{
			Block lastBlock = _flowDoc.Blocks.LastOrDefault();
			if (_showLaterHyperlinkVisible)
			{
				if (lastBlock == null)
				{
					_flowDoc.Blocks.Add(_showLaterParagraph);
				}
				else if (_showLaterParagraph != lastBlock)
				{
					_flowDoc.Blocks.InsertAfter(lastBlock, _showLaterParagraph);
				}
			}
			else if (lastBlock == _showLaterParagraph)
			{
				_flowDoc.Blocks.Remove(lastBlock);
			}
		}

		private bool ShowEarlierHyperlinkVisible
		{
			get => _showEarlierHyperlinkVisible;
			set
			{
				// The document is touched only when the flag actually changes.
				if (value != _showEarlierHyperlinkVisible)
				{
					_showEarlierHyperlinkVisible = value;
					EnsureEarlierHyperlinkVisibility();
				}
			}
		}

		private bool ShowLaterHyperlinkVisible
		{
			get => _showLaterHyperlinkVisible;
			set
			{
				if (value != _showLaterHyperlinkVisible)
				{
					_showLaterHyperlinkVisible = value;
					EnsureLaterHyperlinkVisibility();
				}
			}
		}

		private void UpdateShowEarlierHyperlinkVisible()
		{
			// The earlier link is needed whenever store lines exist before the shown range.
			ShowEarlierHyperlinkVisible = _startLine > 0;
		}

		private void UpdateShowLaterHyperlinkVisible()
		{
			// The later link is needed whenever the store holds lines past the shown range.
			ShowLaterHyperlinkVisible = _endLine < _backingStore.TotalMessageCount;
		}

		private static Hyperlink CreateHyperlink(string title, string dummyURI, RequestNavigateEventHandler navigationHandler)
		{
			Hyperlink hyperlink = new Hyperlink();
			hyperlink.IsEnabled = true;
			// WPF raises RequestNavigate on a click only when NavigateUri is set; the handlers
			// never read it.
			hyperlink.NavigateUri = new Uri(dummyURI);
			// The underline is off until the mouse enters the link.
			hyperlink.TextDecorations = null;
			hyperlink.Inlines.Add(title);
			hyperlink.RequestNavigate += navigationHandler;
			hyperlink.MouseEnter += Link_MouseEnter;
			hyperlink.MouseLeave += Link_MouseLeave;

			return hyperlink;
		}

		private void AddShowEarlierHyperlinks(Paragraph paragraph)
		{
			Hyperlink showEarlierHyperlink = CreateHyperlink(LoggerResources.ShowEarlierMessages, "file://earlier.txt",
				ShowEarlierMessages_Click);
			Hyperlink goToBeginningHyperlink = CreateHyperlink(LoggerResources.GoToBeginning, "file://beginning.txt",
				GoToBeginning_Click);

			paragraph.Inlines.Add(goToBeginningHyperlink);
			paragraph.Inlines.Add(new Run(" | "));
			paragraph.Inlines.Add(showEarlierHyperlink);

			// The LineBreak separates the links from the first message line.
			paragraph.Inlines.Add(new LineBreak());
		}

		private void AddShowLaterHyperlinks(Paragraph paragraph)
		{
			Hyperlink showLaterHyperlink = CreateHyperlink(LoggerResources.ShowLaterMessages, "file://later.txt",
				ShowLaterMessages_Click);
			Hyperlink goToEndHyperlink = CreateHyperlink(LoggerResources.GoToEnd, "file://end.txt", GoToEnd_Click);

			paragraph.Inlines.Add(goToEndHyperlink);
			paragraph.Inlines.Add(new Run(" | "));
			paragraph.Inlines.Add(showLaterHyperlink);

			paragraph.Inlines.Add(new LineBreak());
		}

		private static void Link_MouseEnter(object sender, MouseEventArgs e)
		{
			Hyperlink hyperlink = sender as Hyperlink;
		    if (hyperlink != null)
		    {
			    hyperlink.TextDecorations = TextDecorations.Underline;
			    if (!ThemeState.IsDarkTheme)
			    {
				    hyperlink.Foreground = hyperlinkBrush;
			    }
		    }
		}

		private static void Link_MouseLeave(object sender, MouseEventArgs e)
		{
			Hyperlink hyperlink = sender as Hyperlink;
		    if (hyperlink != null)
		        hyperlink.TextDecorations = null;
		}

		private void ClearDocumentContents()
		{
			InitializeDocument();
			_startLine = _endLine = _backingStore.TotalMessageCount;
			UpdateShowEarlierHyperlinkVisible();
			UpdateShowLaterHyperlinkVisible();
		}

		private void ShowEarlierMessages_Click(object sender, RoutedEventArgs e)
		{
			// Example: start 12,000 becomes 7,000; start 3,000 is clamped to 0.
			PrependBlockOptimized(Math.Max(_startLine - ShowIncrement, 0));
		}

		private void GoToBeginning_Click(object sender, RoutedEventArgs e)
		{
			PrependBlockOptimized(0);
		}

		/// <summary>
		/// Chooses the cheaper path by counting lines touched: lines that would be prepended plus
		/// lines trimmed from the end. If that exceeds the size of the new window, rebuilding from
		/// scratch is cheaper. Example: start 40,000, end 59,000, target 0. Then 40,000 lines are
		/// added and 40,000 removed, which exceeds 19,000, so the window is replaced.
		/// </summary>
		private void PrependBlockOptimized(int newStartLine)
		{
			// Nothing to do when the view already starts at the first store line.
			if (_backingStore != null && _startLine > 0)
			{
				using (new WpfWaitCursor())
				{
					// The new window starts at newStartLine and holds at most 19,000 lines, capped
					// by the store size.
					int newEndLine = GetNewEndLine(newStartLine);

					int addedLineCount = _startLine - newStartLine;
					int removedLineCount = _endLine - newEndLine;
					if (addedLineCount + removedLineCount > newEndLine - newStartLine)
					{
						ReplaceForBlock(newStartLine, newEndLine);
					}
					else
					{
						PrependBlockByAddingAndRemovingLines(newStartLine);
					}
				}
			}
		}

		private void PrependBlockByAddingAndRemovingLines(int newStartLine)
		{
			Inline insertPoint = _paragraph.Inlines.FirstInline;
			// insertPoint is captured once, before any insertion. RetrieveLines delivers lines in
			// ascending order and each goes just before that same original first inline, so the
			// prepended block keeps its order. The end index is read before PrependMessage starts
			// decrementing _startLine.
			_backingStore.RetrieveLines(newStartLine, _startLine - 1, message => PrependMessage(message, insertPoint));

			// The view may now exceed the cap; the extra lines are trimmed from the end, and the
			// later link is then shown.
			RemoveLaterMessages();

			UpdateShowEarlierHyperlinkVisible();
		}

		private void PrependMessage(string message, Inline insertPoint)
		{
			Run run = new Run(message);
			// With an empty paragraph there is no insert point, and adding at the end still keeps
			// ascending order.
			if (insertPoint != null)
			{
				_paragraph.Inlines.InsertBefore(insertPoint, run);
				_paragraph.Inlines.InsertBefore(insertPoint, new LineBreak());
			}
			else
			{
				_paragraph.Inlines.Add(run);
				_paragraph.Inlines.Add(new LineBreak());
			}

			// Keeps ShownMessageCount equal to the number of shown message pairs.
			_startLine--;
		}

		private void ShowLaterMessages_Click(object sender, RoutedEventArgs e)
		{
			using (new WpfWaitCursor())
			{
				// Example: end 10,000 with 12,000 stored gives 12,000; end 3,000 gives 8,000.
				AppendBlockOptimized(Math.Min(_endLine + ShowIncrement, _backingStore.TotalMessageCount));
				ScrollToEnd();
			}
		}

		private void GoToEnd_Click(object sender, RoutedEventArgs e)
		{
			using (new WpfWaitCursor())
			{
				AppendBlockOptimized(_backingStore.TotalMessageCount);
				ScrollToEnd();
			}
		}

		private void AppendBlockOptimized(int newEndLine)
		{
			// Nothing to do when the view already ends at the newest store line.
			if (_backingStore != null && _endLine < _backingStore.TotalMessageCount)
			{
				// Example: view 0 to 19,000 of 100,000 stored, go to end. newEnd is 100,000 and
				// newStart is 81,000. Adding 81,000 lines and removing 81,000 exceeds 19,000, so
				// the view is rebuilt. Showing later from the same view gives 5,000 plus 5,000,
				// under 19,000, so lines are edited in place.
				int newStartLine = GetNewStartLine(newEndLine);

				// Mirror of PrependBlockOptimized: lines appended plus lines trimmed from the
				// front, compared with the size of a full rebuild.
				int addedLineCount = newEndLine - _endLine;
				int removedLineCount = newStartLine - _startLine;
				if (addedLineCount + removedLineCount > newEndLine - newStartLine)
				{
					ReplaceForBlock(newStartLine, newEndLine);
				}
				else
				{
					AppendBlockByAddingAndRemovingLines(newEndLine);
				}
			}
		}

		private void AppendBlockByAddingAndRemovingLines(int newEndLine)
		{
			// AppendMessage advances _endLine for each line, so trimming afterwards sees the grown
			// count.
			_backingStore.RetrieveLines(_endLine, newEndLine - 1, AppendMessage);

			RemoveEarlierMessages();

			UpdateShowLaterHyperlinkVisible();
		}

		private void ReplaceForBlock(int newStartLine, int newEndLine)
		{
			// Only the message paragraph is cleared; the link paragraphs stay, and the updates
			// below fix their visibility.
			_paragraph.Inlines.Clear();
			// The range starts empty at newStartLine and grows as AppendMessage runs.
			_startLine = _endLine = newStartLine;
			_backingStore.RetrieveLines(_startLine, newEndLine - 1, AppendMessage);
			UpdateShowEarlierHyperlinkVisible();
			UpdateShowLaterHyperlinkVisible();
		}

		private void AppendMessage(string message)
		{
			_paragraph.Inlines.Add(new Run(message));
			_paragraph.Inlines.Add(new LineBreak());
			_endLine++;
		}

		private void RemoveEarlierMessages()
		{
			IList inlines = _paragraph.Inlines;
			// Example: 20,000 shown gives an excess of 1,000, so 2,000 inlines (Run plus LineBreak
			// each) leave the front and _startLine advances by 1,000.
			int excessMessageCount = ShownMessageCount - MaxCountToShow;
			if (excessMessageCount > 0)
			{
				for (int i = 0; i < excessMessageCount * 2; i++)
				{
					inlines.RemoveAt(0);
				}

				_startLine += excessMessageCount;

				ShowEarlierHyperlinkVisible = true;
			}
		}

		private int GetNewStartLine(int newEndLine)
		{
			// Picks a window of up to 19,000 lines ending at newEndLine, clamped at the first
			// line.
			return Math.Max(newEndLine - MaxCountToShow, 0);
		}

		private void RemoveLaterMessages()
		{
			IList inlines = _paragraph.Inlines;
			int excessMessageCount = ShownMessageCount - MaxCountToShow;
			if (excessMessageCount > 0)
			{
				for (int i = 0; i < excessMessageCount * 2; i++)
				{
					// Removes from the tail two inlines per excess message, matching the Run and
					// LineBreak pairs.
					inlines.RemoveAt(inlines.Count - 1);
				}

				_endLine -= excessMessageCount;

				ShowLaterHyperlinkVisible = true;
			}
		}

		private int GetNewEndLine(int newStartLine)
		{
			// Picks a window of up to 19,000 lines starting at newStartLine, clamped at the store
			// size.
			return Math.Min(newStartLine + MaxCountToShow, _backingStore.TotalMessageCount);
		}

		private void ScrollToEnd()
		{
			// Does nothing when the viewer has no ScrollViewer.
			LogScrollViewer.ScrollViewer?.ScrollToEnd();
		}

		protected override void OnClosed(EventArgs e)
		{
			Instance = null;
			// Disposing the store deletes its temporary file.
			_backingStore?.Dispose();
			base.OnClosed(e);
		}

		internal void SetContainerIsVisible(bool isVisible)
		{
			// While hidden, LogMessage stops following the tail; showing the window again jumps to
			// the newest line.
			_containerIsVisible = isVisible;
			if (isVisible)
			{
				ScrollToEnd();
			}
		}

		private void SaveCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Enabled only when the command is routed from a Control.
			e.CanExecute = e.Source is Control;
		}

		private void SaveCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog
			{
				Title = LoggerResources.SaveLogTitle,
				DefaultExt = ".txt",
				Filter = LoggerResources.SaveLogTextFilter
			};
			if (dlg.ShowDialog() == true)
			{
				string filename = dlg.FileName;
				if (!string.IsNullOrWhiteSpace(filename))
				{
					// Saves the whole store, not just the shown range.
					_backingStore.SaveToOtherFile(filename);

					// The saved file is opened in its default application only for a .txt
					// extension, compared case-insensitively.
					if (string.Equals(Path.GetExtension(filename), ".txt", StringComparison.OrdinalIgnoreCase))
					{
						ProcessUtility.StartProcess(filename);
					}
				}
			}
		}

		private void ClearCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = e.Source is Control;
		}

		private void ClearCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			ClearDocumentContents();
		}

		private void FindCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Find is enabled only when there are shown messages to search.
			e.CanExecute = e.Source is Control && _paragraph.Inlines.Count > 0;
		}

		private void FindCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			LogScrollViewer.Find();
		}

		private void HelpCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			HelpUtility.ShowHelpTopic(_application.HelpManager, "Rule_Logger.htm", null);
			e.Handled = true;
		}

		private void CopyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = e.Source is Control;
		}

		private void CopyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			using (new WpfWaitCursor())
			{
				// The selection is clipped to the message paragraph so link text is not copied
				// with the messages.
				UnselectHyperlinks();
				ApplicationCommands.Copy.Execute(null, LogScrollViewer);
			}
		}

		private void UnselectHyperlinks()
		{
			FlowDocumentScrollViewer viewer = LogScrollViewer;
			bool changed = false;
			// Clamps a pointer into the message paragraph and records whether any clamping
			// happened.
			TextPointer ClipTextPointer(TextPointer pointer)
			{
				if (pointer.CompareTo(_paragraph.ContentStart) < 0)
				{
					pointer = _paragraph.ContentStart;
					changed = true;
				}
				else if (pointer.CompareTo(_paragraph.ContentEnd) > 0)
				{
					pointer = _paragraph.ContentEnd;
					changed = true;
				}
				return pointer;
			}
			if (viewer?.Selection != null)
			{
				TextPointer start = ClipTextPointer(viewer.Selection.Start);
				TextPointer end = ClipTextPointer(viewer.Selection.End);
				// The selection is re-applied only if an end was clamped, which leaves an already
				// valid selection untouched.
				if (changed)
				{
					viewer.Selection.Select(start, end);
				}
			}
		}

		private void InitializeFont()
		{
			// The font comes from the host application's general text options.
			SetFont(_application.GeneralOptions.TextAppearance, _application.GeneralOptions.TextSize);
		}

		internal void SetFont(string fontName, int fontSize)
		{
			WpfUtil.SetFont(this, fontName, fontSize);
			// The document takes the family and size the window ended up with after
			// WpfUtil.SetFont.
			_flowDoc.FontFamily = FontFamily;
			_flowDoc.FontSize = FontSize;
		}
	}
}
