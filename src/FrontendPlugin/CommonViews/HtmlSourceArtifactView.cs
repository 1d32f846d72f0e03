/*
 * Shows the raw "html" attribute of the selected artifact as plain text in a scrollable text
 * block. The attribute type is looked up by name in the graph's attribute registry on first use
 * and then cached. A selection change and an update notification for the shown artifact both go
 * through DisplayPage, which writes the attribute's string or clears the text.
 */
using System;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.BackendInterfaces;
using System.Windows.Controls;
using Evderen.PExplorer.FrontendPlugin.Properties;

namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
  public class HtmlSourceArtifactView : ArtifactViewBase
  {
    private AttributeType htmlAttributeType;
    /// <summary>
    /// Resolved on first read rather than in the constructor, so Graph is only consulted when a
    /// page is displayed; later reads reuse the cached instance.
    /// </summary>
    private AttributeType HtmlAttributeType
    {
      get
      {
        if (htmlAttributeType == null)
        {
          htmlAttributeType = Graph.AttributeRegistry.ForName("html");
        }
        return htmlAttributeType;
      }
    }

    private TextBlock txbSource;
    private ScrollViewer scrollViewer;

    public HtmlSourceArtifactView()
    {
      txbSource = new TextBlock();
      // The style is found through txbSource's resource lookup, and FindResource throws if
      // "PNavScrollViewer" cannot be resolved.
      scrollViewer = new ScrollViewer() 
      {
        Style = (System.Windows.Style)txbSource.FindResource("PNavScrollViewer"),
        HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
        VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto
      };
      scrollViewer.Content = this.txbSource;
    }

    public override System.Windows.FrameworkElement ViewControl
    {
      get { return scrollViewer; }
    }

    public override void Update(Artifact item, ElementUpdateArgs args)
    {
      // Notifications for any other artifact are ignored, so only the artifact this view was
      // selected for is redrawn.
      if (item.Equals(this.artifact))
      {
        DisplayPage(item);
      }
    }

    private void DisplayPage(Artifact item)
    {
      AttributeValue value = item[HtmlAttributeType];
      // Text is shown only for a non-null value whose type name matches the "html" type; otherwise
      // the block is emptied so an earlier artifact's source does not stay visible.
      if (value.Value != null && value.Type.Name == HtmlAttributeType.Name)
      {
        this.txbSource.Text = value.Value.ToString();
      }
      else
      {
        this.txbSource.Text = "";
      }
    }

    protected override void ArtifactSelected(Artifact newSelected, Artifact oldSelected)
    {
      // The page is drawn before the base selection logic runs.
      DisplayPage(newSelected);

      base.ArtifactSelected(newSelected, oldSelected);
    }

    protected override void InitDisplay()
    {
      base.InitDisplay();
      myDisplay.DisplayName = "HTML Source View";
      myDisplay.AddIcon("normal", ConvertToByteArray(Resources.html_view));
      myDisplay.AddIcon("highlight", ConvertToByteArray(Resources.html_view_h));
      myDisplay.AddIcon("pressed", ConvertToByteArray(Resources.html_view_t));
    }
  }
}
