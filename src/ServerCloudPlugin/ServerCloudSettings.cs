/*
 * Holds the server cloud's settings. ServerFetchDepth, MaxPagesFetchDepth, DefaultServerAction and
 * the three tag-size bounds read from and write through to SCSettings.Default, saving on every
 * set, while TagsLimit, PagesFetchDepth, PopupDelayTime and DefaultSortMode live only in this
 * instance. The constructor fills a five-entry colour table. A dictionary of server commands keyed
 * by their Text is built on first use from the view's Graph and Callback.
 */
using System.Collections.Generic;
using Evderen.PExplorer.TagCloudPlugin;
using Evderen.PExplorer.CloudPluginBase;
using Evderen.PExplorer.TagCloudPlugin.CloudPluginBase.Utils;
using System.Windows.Media;
using Evderen.PExplorer.TagCloudPlugin.Properties;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    class ServerCloudSettings:CloudSettings
    {
        /// <summary>
        /// Indexed by tag age, newest to oldest, as ServerCloudTag.LerpFontColorRGB picks from it.
        /// </summary>
        public Color[] ColorLookup = new Color[5];
        private ServerCloudArtifactView view;
        /// <summary>
        /// Stays null until Commands is first read.
        /// </summary>
        private Dictionary<string, TagCloudSearchCommand> _commands;

        public int TagsLimit { get; set; }
        
        public int ServerFetchDepth
        {
            get { return SCSettings.Default.SCServersDepth; }
            // Each set saves the whole settings store at once; the other SCSettings-backed
            // properties follow the same pattern.
            set { SCSettings.Default.SCServersDepth = value; SCSettings.Default.Save(); }
        }

        public int MaxPagesFetchDepth
        {
            get { return SCSettings.Default.SCMaxPagesToAnalyze; }
            set { SCSettings.Default.SCMaxPagesToAnalyze = value; SCSettings.Default.Save(); }
        }

        /// <summary>
        /// Value used for analysis in current cloud.
        /// </summary>
        public int PagesFetchDepth { get; set; }

        private int popupDelayTime = 550;

        public int PopupDelayTime
        {
            get { return popupDelayTime; }
            set { popupDelayTime = value; }
        }
        /// <summary>
        /// Read once from the stored string when the instance is created; StringToMode throws on
        /// text that is not one of the six known names, which makes construction fail. Setting
        /// DefaultSortMode changes only this instance, not the stored value.
        /// </summary>
        private SortOrder.Mode defaultSortMode = SortOrder.StringToMode(SCSettings.Default.SCDefaultSortMode);

        public SortOrder.Mode DefaultSortMode
        {
            get { return defaultSortMode; }
            set { defaultSortMode = value; }
        }

        public string DefaultServerAction
        {
            get { return SCSettings.Default.SCDefaultrAction; }
            set { SCSettings.Default.SCDefaultrAction = value; SCSettings.Default.Save(); }
        }

        public Dictionary<string, TagCloudSearchCommand> Commands
        {
            get
            {
                // Built on first access, so the commands take view.Graph and view.Callback as they
                // are at that moment.
                if(_commands == null)
                    InitCommands();
                return _commands;
            }
        }

        public ServerCloudSettings(ServerCloudArtifactView view)
        {
            this.view = view;
            InitColors();
        }

        private void InitCommands()
        {
            // The Add calls below go through the Commands getter, which works because _commands is
            // already non-null and InitCommands is not entered again; two commands with the same
            // Text would make Add throw.
            _commands = new Dictionary<string, TagCloudSearchCommand>();
            TagCloudSearchCommand cmd = new AddServerCommand(view.Graph, view.Callback);
            Commands.Add(cmd.Text, cmd);

            cmd = new ExcludeServerCommand(view.Graph, view.Callback);
            Commands.Add(cmd.Text, cmd);

            cmd = new OneServerCommand(view.Graph, view.Callback);
            Commands.Add(cmd.Text, cmd);

            cmd = new OpenServerCommand(view.Graph, view.Callback);
            Commands.Add(cmd.Text, cmd);
        }

        public override int MinTagSize
        {
            get { return SCSettings.Default.SCMinTagSize; }
            set { SCSettings.Default.SCMinTagSize = value; SCSettings.Default.Save(); }
        }

        public override int MaxTagSize
        {
            get { return SCSettings.Default.SCMaxTagSize; }
            set { SCSettings.Default.SCMaxTagSize = value; SCSettings.Default.Save(); }
        }

        public override int TagsUpperBound
        {
            get { return SCSettings.Default.SCTagsUpperBound; }
            set { SCSettings.Default.SCTagsUpperBound = value; SCSettings.Default.Save(); }
        }

        private void InitColors()
        {
            // Every entry is fully opaque (alpha 255); index 0 serves tags dated within the last
            // week and index 4 those older than a year.
            ColorLookup[0] = new Color();
            ColorLookup[0].A = 255;
            ColorLookup[0].R = 181;
            ColorLookup[0].G = 31;
            ColorLookup[0].B = 0;

            ColorLookup[1] = new Color();
            ColorLookup[1].A = 255;
            ColorLookup[1].R = 174;
            ColorLookup[1].G = 97;
            ColorLookup[1].B = 0;

            ColorLookup[2] = new Color();
            ColorLookup[2].A = 255;
            ColorLookup[2].R = 0;
            ColorLookup[2].G = 141;
            ColorLookup[2].B = 156;

            ColorLookup[3] = new Color();
            ColorLookup[3].A = 255;
            ColorLookup[3].R = 0;
            ColorLookup[3].G = 94;
            ColorLookup[3].B = 158;

            ColorLookup[4] = new Color();
            ColorLookup[4].A = 255;
            ColorLookup[4].R = 73;
            ColorLookup[4].G = 0;
            ColorLookup[4].B = 158;
        }
    }
}
