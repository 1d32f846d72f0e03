/*
 * Hosts the settings pages in a window whose tree items carry each page control in their Tag, and
 * selecting an item moves that control into the right-hand panel. On load, pages from plugins that
 * provide settings are added under the Plugins node, and then every page loads its stored values.
 * Save, Reload and Reset each go through the application settings, the two built-in pages and the
 * plugin pages. Any change raised by the settings or by a page enables Apply until the next save.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.FrontendPlugin.CommonViews;
using Evderen.PExplorer.Collections;
using Evderen.PExplorer.UI.SettingsControls;
using Evderen.PExplorer.UI.Properties;

namespace Evderen.PExplorer.UI.Dialogs {
    /// <summary>
    /// OptionsDialog.xaml 的交互逻辑
    /// </summary>
    
    public partial class OptionsDialog : Window {

        /// <summary>
        /// Plugin pages found by LoadPlugins. Save, Reset, Reload and the OK checks go through this
        /// list, so they only cover a plugin page added here.
        /// </summary>
        private List<SettingsControl> pluginOptions = new List<SettingsControl>();
        private MainApplicationFrontendCallback callback;
        /// <summary>
        /// Page currently shown, or null when the selected item's Tag is not a SettingsControl.
        /// Reset uses it to decide what Defaults clears.
        /// </summary>
        private SettingsControl activeSettings;

        internal OptionsDialog(MainApplicationFrontendCallback callback) {
            this.callback = callback;
            InitializeComponent();
            DataContext = Settings.Default;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Plugins are loaded before Reload so that their pages also load their stored values.
            LoadPlugins();
            Reload();
            // Plugin pages are already hooked to SettingsPropertyChanged, so reloading may have
            // enabled Apply. This clears it afterwards.
            btnApply.IsEnabled = false;
            // Null arguments work here because the handler reads only the sender. It shows the
            // page of the item marked IsSelected in the markup.
            TreeView_SelectedItemChanged(tree, null);
            // Subscribed after Reload so that loading values does not count as a change.
            Settings.Default.PropertyChanged += SettingsPropertyChanged;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // Settings.Default outlives the dialog, so the handler is removed to keep it from
            // reaching this window after it closes.
            Settings.Default.PropertyChanged -= SettingsPropertyChanged;
        }

        void SettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            btnApply.IsEnabled = true;
        }

        private void btnApply_Click(object sender, RoutedEventArgs e) {
            Save();
            btnApply.IsEnabled = false;
            Logging.Info("[Options] - changes applied");
        }

        private void btnOK_Click(object sender, RoutedEventArgs e) {
            // Values are saved before any page is checked. If a check fails, the dialog stays open
            // with the values already stored.
            Save();
            string message;
            if (!optCommonViews.CanExit(out message)) {
                MessageBox.Show(this, message ?? "One of the options set incorrectly", "Error");
                return;
            }
            string pluginMessage;
            foreach (SettingsControl control in pluginOptions) {
                if (!control.CanExit(out pluginMessage)) {
                    MessageBox.Show(this, pluginMessage ?? "One of the options set incorrectly", "Error");
                    return;
                }
            }
            Logging.Info("[Options] - OK pressed");
            DialogResult = true;
            }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            // Reload restores what was last saved, so changes already applied remain after Cancel.
            Reload();
            Logging.Info("[Options] - changes canceled");
            DialogResult = false;
        }

        private void btnDefaults_Click(object sender, RoutedEventArgs e) {
            Reset(true);
        }

        private void Save() {
            Settings.Default.Save();
            optCommonViews.Save();
            optBookmarkingPlugins.Save();
            foreach (SettingsControl control in this.pluginOptions) {
                control.Save();
            }
        }

        private void Reset(bool currentOnly) {
            if (currentOnly) {
                if (activeSettings != null) {
                    this.activeSettings.Reset();
                } else  {
                    this.ResetDefaultSettings();
                }
            } else {
                this.ResetDefaultSettings();
                this.optCommonViews.Reset();
                this.optBookmarkingPlugins.Reset();
                foreach (SettingsControl control in this.pluginOptions) {
                    control.Reset();
                }
            }
            Logging.Info("[Options] - defaults restored");
        }

        private void ResetDefaultSettings(){
            // The pending-update flag is kept across Reset, and the result is saved at once
            // instead of waiting for Apply or OK.
            bool updateVersionNeeded = Settings.Default.UpdateVersionNeeded;
            Settings.Default.Reset();
            Settings.Default.UpdateVersionNeeded = updateVersionNeeded;
            Settings.Default.Save();
        }


        private void Reload() {
            Settings.Default.Reload();
            this.optCommonViews.Reload();
            this.optBookmarkingPlugins.Reload();
            foreach (SettingsControl control in this.pluginOptions) {
                control.Reload();
            }
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            activeSettings = null;
            var item =  ((TreeView)sender).SelectedItem as TreeViewItem;
            // An item without a UIElement tag, such as Plugins, leaves the current page in place
            // while activeSettings stays null.
            if (item.Tag != null && item.Tag is UIElement) {
                pSets.Children.Clear();
                pSets.Children.Add((UIElement)item.Tag);
                activeSettings = item.Tag as SettingsControl;
            }
        }

        private void LoadPlugins() {
            IEnumerable<Core.Plugins.Plugin> plugins = PLinq.Where<Core.Plugins.Plugin>(callback.PluginManager.GetPlugins(), x => x is ISettingsProvider);
            foreach (var plugin in plugins) {
                var item = (plugin as ISettingsProvider).SettingsControl;
                if (item != null && item is SettingsControl) {
                    tviPlugins.Items.Add(new TreeViewItem { Header = ((SettingsControl)item).DisplayedName, Tag = item });
                    pluginOptions.Add(item as SettingsControl);
                    (item as SettingsControl).OptionsValueChanged += SettingsPropertyChanged;
                }
            }
        }

        private void LoadOptions() {

        }
    }
}
