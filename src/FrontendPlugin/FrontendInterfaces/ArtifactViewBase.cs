/*
 * Serves as the common base for artifact views, holding the current artifact, its tree artifact,
 * the owning plugin and a lazily built display. Setting TreeArtifact first calls the
 * TreeArtifactChanged hook and then sets Artifact, whose setter runs ArtifactSelected either
 * queued on the main window's dispatcher or directly. Update(Artifact) fans out to each tree
 * artifact the registry lists, while a flag stops Update(TreeArtifact) from calling back into it.
 * OnArtifactChanged writes the fields directly, bypassing both hooks, and makes the new tree
 * artifact active through the plugin callback.
 */
namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    using Evderen.PExplorer.Core.BackendInterfaces;
    using Evderen.PExplorer.Core.Graph;
    using Evderen.PExplorer.Core.Plugins;
    using Evderen.PExplorer.Core.Util;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Windows;
    using System.Windows.Threading;

    public abstract class ArtifactViewBase : ArtifactView
    {
        public delegate void ArtifactSelectedDelegate(Artifact newSelected, Artifact oldSelected);

        /// <summary>
        /// Can be set without ArtifactSelected running, through SetArtifactWithoutUpdate or
        /// OnArtifactChanged.
        /// </summary>
        protected Artifact artifact;

        private IProjectGraph graph;

        protected TreeArtifact myTreeArtifact;

        protected FrontendPlugin myPlugin;

        protected ArtifactViewDisplay myDisplay;

        /// <summary>
        ///  Die Methode macht dasselbe wie der Setter in der Property Artifact, aber
        ///  der UI wird dabei <b>nicht aktualisiert</b>.
        ///  Die Aktualisierung des Eigenschaftsseite ist trotzdem notwendig.
        /// </summary>
        /// <param name="value">Das neue Artifact.</param>
        public void SetArtifactWithoutUpdate(Artifact value)
        {
            this.artifact = value;
        }

        public virtual Artifact Artifact
        {
            get
            {
                return this.artifact;
            }

            set
            {
                // While no artifact is set, any value counts as a change; otherwise Equals
                // decides, and an equal value causes no notification.
                if (this.artifact == null || !this.artifact.Equals(value))
                {
                    Artifact oldArtifact = this.artifact;
                    this.artifact = value;
                    // With a dispatcher, ArtifactSelected is queued at Render priority and runs
                    // later on the UI thread; without one, it runs before the setter returns.
                    if (MyPlugin.Callback.MainWindow != null && MyPlugin.Callback.MainWindow.Dispatcher != null)
                    {
                        MyPlugin.Callback.MainWindow.Dispatcher.BeginInvoke(
                            DispatcherPriority.Render,
                            new ArtifactSelectedDelegate(this.ArtifactSelected),
                            this.Artifact,
                            oldArtifact);
                    }
                    else
                    {
                        this.ArtifactSelected(this.Artifact, oldArtifact);
                    }
                }
            }
        }

        public TreeArtifact TreeArtifact
        {
            get
            {
                return this.myTreeArtifact;
            }

            set
            {
                // The TreeArtifactChanged hook runs before Artifact is updated, so during the hook
                // the artifact field still holds the previous value.
                if (this.myTreeArtifact == null || !this.myTreeArtifact.Equals(value))
                {
                    TreeArtifact oldArtifact = this.myTreeArtifact;
                    this.myTreeArtifact = value;
                    this.TreeArtifactChanged(value, oldArtifact);
                    this.Artifact = this.myTreeArtifact.MyArtifact;
                }
            }
        }

        /// <summary>
        /// Mit die Methode kann die Event, jedesmal der TreeArtifact geändert wird, gefangen werden
        /// </summary>
        /// <param name="value"></param>
        /// <param name="oldValue"></param>
        protected virtual void TreeArtifactChanged(TreeArtifact value, TreeArtifact oldValue)
        { }

        public abstract FrameworkElement ViewControl { get; }

        /// <summary>
        /// True while Update(Artifact) loops over tree artifacts, so that the base
        /// Update(TreeArtifact) does not call back into Update(Artifact).
        /// </summary>
        private bool updatingTreeArtifacts;

        public virtual void Update(TreeArtifact item, ElementUpdateArgs args)
        {
            // called by the base Update(Artifact) below: a view that overrides neither has nothing to update
            if (!this.updatingTreeArtifacts)
            {
                this.Update(item.MyArtifact, args);
            }
        }

        public virtual void Update(Artifact item, ElementUpdateArgs args)
        {
            // The registry lists every tree artifact that shows this artifact; a null result means
            // nothing is updated.
            ICollection<TreeArtifact> allTreeArtifacts = MyPlugin.Callback.TreeArtifactRegistry.GetTreeArtifacts(item);
            if (allTreeArtifacts != null)
            {
                this.updatingTreeArtifacts = true;
                // The finally block clears the flag even if an override throws, so later updates
                // are not blocked.
                try
                {
                    foreach (TreeArtifact single in allTreeArtifacts)
                    {
                        Update(single, args);
                    }
                }
                finally
                {
                    this.updatingTreeArtifacts = false;
                }
            }
        }

        public virtual Evderen.PExplorer.Core.Plugins.Command[] GetContextMenuCommands(Evderen.PExplorer.Core.Graph.Element item)
        {
            return MyPlugin.GetAvailableCommands(item);
        }

        public virtual FrontendPlugin MyPlugin
        {
            get
            {
                return this.myPlugin;
            }

            set
            {
                this.myPlugin = value;
            }
        }

        public ArtifactViewDisplay MyDisplay
        {
            get
            {
                // The display is built on first access through InitDisplay, which subclasses may
                // override, for example to hide it.
                if (this.myDisplay == null)
                {
                    this.InitDisplay();
                }

                return this.myDisplay;
            }
        }

        public virtual void SettingChanged(string name, string value)
        { }

        protected virtual bool IsActive { get; set; }

        public virtual void Activate(object sender)
        {
            this.IsActive = true;
        }

        public virtual void Deactivate(object sender)
        {
            this.IsActive = false;
        }

        public IProjectGraph Graph
        {
            get
            {
                return graph;
            }

            set
            {
                graph = value;
            }
        }

        protected virtual void ArtifactSelected(Artifact newSelected, Artifact oldSelected)
        { }

        protected virtual void InitDisplay()
        {
            this.myDisplay = new ArtifactViewDisplay();
            // The display name comes from the plugin, so MyPlugin must be set before MyDisplay is
            // first read.
            this.myDisplay.DisplayName = this.MyPlugin.PluginName;
            this.myDisplay.Style = "normal";
        }

        protected byte[] ConvertToByteArray(Bitmap bmp)
        {
            // Returns the bitmap encoded as PNG bytes.
            MemoryStream stream = new MemoryStream();
            bmp.Save(stream, ImageFormat.Png);
            return stream.ToArray();
        }

        public virtual void Initialized()
        {
        }

        public virtual void TabInitialized()
        { }

        /// <summary>
        /// Ändert den Wert für ArtifactView.myTreeArtifact
        /// und den darunterliegender Artifact der ArtifactView
        /// und aktualisiert damit den selected Artifact im Desktop-Tab.
        /// </summary>
        /// <param name="newArtifact">Der neuer TreeArtifact der ArtifactView</param>
        /// <param name="updateCompleted">Boolean der anzeigt, ob alle UI-Änderungen komplett wurden</param>
        protected virtual void OnArtifactChanged(TreeArtifact newArtifact, bool updateCompleted)
        {
            // Does nothing for null or for the tree artifact already held. With updateCompleted
            // false, only the callback's active tree artifact changes and the fields are left as
            // they are.
            if (newArtifact == null)
            {
                return; //  may occure during Initialization
            }
            else
            {
                if (!newArtifact.Equals(this.TreeArtifact))
                {
                    if (updateCompleted)
                    {
                        // The fields are written directly, so neither TreeArtifactChanged nor
                        // ArtifactSelected runs.
                        this.myTreeArtifact = newArtifact;
                        this.artifact = newArtifact.MyArtifact;
                    }
                    MyPlugin.Callback.ActiveTreeArtifact = newArtifact;
                }
            }
        }

        protected void OnArtifactChanged(TreeArtifact newArtifact)
        {
            this.OnArtifactChanged(newArtifact, true);
        }

        /// <summary>
        /// Diese Methode setzt die Status-Bar, falls die ArtifactView aktiv ist und ihre ViewControl auch sichtbar ist.
        /// </summary>
        /// <param name="text">Der Status-Text</param>
        protected virtual void OnStatusTextChanged(string text)
        {
            // Views without a control, such as the address bar, only log a warning and leave the
            // status bar unchanged.
            if (ViewControl == null)
            {
                Logging.Warning("[ArtifactView] - ViewControl is null");
                return;
            }
            // The status text is written only for an active view whose control is visible.
            if (this.IsActive && ViewControl.IsVisible)
            {
                this.MyPlugin.Callback.MainWindow.StatusText = text;
            }
        }
    }
}
