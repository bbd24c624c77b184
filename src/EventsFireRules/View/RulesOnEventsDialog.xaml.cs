using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using System.Configuration;

using Autodesk.iLogic.CommonUI.UI;
using Autodesk.iLogic.UI.Utility;
using Autodesk.iLogic.UI.Themes;

namespace Autodesk.iLogic.UI.EventsFireRules.View
{
	public partial class RulesOnEventsDialog : WindowWithSkin
	{
		private ViewModel.RulesOnEventsAllListsViewModel allListsViewModel;
		private readonly WpfWindowSettings settings;
		private readonly Action<IntPtr> launchSecurityOptionsDialog;
		private readonly Func<IntPtr, ViewModel.RulesOnEventsAllListsViewModel> launchConfigDialog;
		private readonly Action showHelp;
		/// <summary>
		/// Static so the chosen tab survives between dialog instances for the process lifetime;
		/// null until the first dialog opens.
		/// </summary>
		private static int? _selectedTabIndex = null;

		internal RulesOnEventsDialog(ViewModel.RulesOnEventsAllListsViewModel allListsViewModel,
			string fontName, int fontSize,
			Action<IntPtr> launchSecurityOptionsDialog,
			Func<IntPtr, ViewModel.RulesOnEventsAllListsViewModel> launchConfigDialog,
			Action showHelp,
			Action<ApplicationSettingsBase> applySettingsProvider)
		{
			this.allListsViewModel = allListsViewModel;
			this.launchSecurityOptionsDialog = launchSecurityOptionsDialog;
			this.launchConfigDialog = launchConfigDialog;
			this.showHelp = showHelp;

			InitializeComponent();

			if (ThemeState.IsDarkTheme)
			{
				this.Style = (Style)this.FindResource("CustomWindowStyle");
			}
			else
			{
				var themeColors = new ThemeColorsViewModel();
				this.Background = new SolidColorBrush(themeColors.DialogBackgroundColor);
			}

			// Set the data context for this window and all its descendant controls.
			// Some descendant controls might decide to have their own data context
			// and not inherit this one.
			this.DataContext = this.allListsViewModel;

			// Set up persistence of settings for this window.
			settings = new WpfWindowSettings(this.Name);
			// The settings provider must be applied before the stored window settings are loaded.
			applySettingsProvider(settings);
			WpfUtil.SetFont(this, fontName, fontSize);
			settings.LoadSettingsToWindow(this);

			// Work out the tab to select initially.
			if (!_selectedTabIndex.HasValue)
				_selectedTabIndex = this.tabControl1.Items.Count - 1;

			// The first dialog opens on the last tab; later dialogs reopen on the tab that was
			// selected at close.
			this.tabControl1.SelectedIndex = _selectedTabIndex.Value;

			// The current-document tab gets no config launcher, unlike the other four tabs.
			this.rulesOnEventsForAll.ConfigDialogLauncher = LaunchConfigDialog;
			this.rulesOnEventsForParts.ConfigDialogLauncher = LaunchConfigDialog;
			this.rulesOnEventsForAssemblies.ConfigDialogLauncher = LaunchConfigDialog;
			this.rulesOnEventsForDrawings.ConfigDialogLauncher = LaunchConfigDialog;
		}

		private void OnClickHelp(object sender, RoutedEventArgs e)
		{
			showHelp.Invoke();
		}

		private void OnClickOk(object sender, RoutedEventArgs e)
		{
			// This ensures any changes made in edit-dialogs for individual rules
			// are written back into the source rules for the instance
			// of the model that is being edited.  Needed because the rules for this
			// document are stored as temporary duplicates.
			this.allListsViewModel.WriteChangesBackToModel();

			// Changes are written back only on OK; closing through Cancel skips
			// WriteChangesBackToModel.
			this.DialogResult = true;
			this.Close();
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);

			// This works to remember this between instances.
			_selectedTabIndex = this.tabControl1.SelectedIndex;

            settings.SaveSettingsFromWindow(this);
		}

		private void SecurityOptionsButton_Click(object sender, RoutedEventArgs e)
		{
			launchSecurityOptionsDialog(this.ThisWindowHandle);
		}

		private void LaunchConfigDialog()
		{
			// A null result leaves the current view model and data context unchanged.
			var newAllListsViewModel = launchConfigDialog(this.ThisWindowHandle);

			if (newAllListsViewModel != null)
			{
				// This call is needed since changes to other documents
				// or configurations can have been made that are not
				// reflected in this All List model.
				newAllListsViewModel.ReplaceRulesOnEventsForThisDocument(this.allListsViewModel.RulesForThisDocument);

				this.allListsViewModel = newAllListsViewModel;
				this.DataContext = newAllListsViewModel;
			}
		}

		private IntPtr ThisWindowHandle
		{
			// Zero until the window has been shown and has a native handle.
			get { return new WindowInteropHelper(this).Handle; }
		}

		private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs args)
		{
			var tabControl = sender as TabControl;

			if (tabControl != null)
			{
				var selectedTabItem = tabControl.SelectedItem as TabItem;

				// Refreshes inherited rules each time a tab is selected, so a tab reflects edits
				// made on other tabs; the All Documents tab needs no refresh.
				if (selectedTabItem == this.tabItemParts)
				{
					allListsViewModel.UpdatePartInheritedRules();
				}
				else if (selectedTabItem == this.tabItemAssemblies)
				{
					allListsViewModel.UpdateAssemblyInheritedRules();
				}
				else if (selectedTabItem == this.tabItemDrawings)
				{
					allListsViewModel.UpdateDrawingInheritedRules();
				}
				else if (selectedTabItem == this.tabItemThisDocument)
				{
					allListsViewModel.UpdateThisDocumentInheritedRules();
				}
			}
		}
	}
}
