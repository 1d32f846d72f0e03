/*
 * Supplies pieces for the tag cloud. One is a tag type that picks its color from whether it is a
 * Delicious tag or from how old its date is. The rest are extraction strategies that turn an
 * artifact into a list of mapping items for tag counting. Each strategy reads a different source:
 * one page's title, description and text; the text of the children; the title, description and
 * text of a results holder's children; or the Delicious root summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Evderen.PExplorer.CloudPluginBase;

using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;

using Evderen.PExplorer.Core;

namespace Evderen.PExplorer.TagCloudPlugin
{
    class TagCloudTag : CTag
    {
        public TagCloudTag(string name, int frequency, long date)
            : base(name, frequency, date)
        {

        }

        protected override void LerpFontColorIntensity(CloudSettings settings, ref Color clr)
        {
            // Alpha is set to 1.0 whatever the settings, so this step never makes a tag
            // translucent.
            clr.ScA = 1.0f;
        }

        protected override void LerpFontColorRGB(CloudSettings settings, ref Color clr)
        {
            // Direct cast, so settings of any other type throw InvalidCastException.
            TagCloudSettings tSettings = (TagCloudSettings) settings;
            // The Delicious check comes first, so a Delicious tag keeps its own color whatever its
            // date.
            if (tSettings.IsDeliciousTag(this.TagName))
            {
                clr = tSettings.DelicoiusTagClr;
            }
            else if(DateManipulator.IsLastWeek(date))
            {
                clr = tSettings.ColorLookup[0];
            }
            else if (DateManipulator.IsLastMonth(date))
            {
                clr = tSettings.ColorLookup[1];
            }
            else if (DateManipulator.IsLastQuartal(date))
            {
                clr = tSettings.ColorLookup[2];
            }
            else if (DateManipulator.IsLastYear(date))
            {
                clr = tSettings.ColorLookup[3];
            }
            else
            {
                clr = tSettings.ColorLookup[4];
            }
            
        }
    }

    class HTMLPageTagExtractionStrategy : ExtractionStrategy
    {
        #region ExtractionStrategy Members

        public List<MappingItem> GetMappingItems(Artifact a)
        {
            List<MappingItem> mItems = new List<MappingItem>();

            // The title and description item is added unconditionally, while the text item is
            // added only when extraction returns one.
            mItems.Add(ArtifactProcessor.ExtractTitleAndDescription(a));

            TextMappingItem textItem = ArtifactProcessor.ExtractText(a);
            if (textItem != null)
            {
                mItems.Add(textItem);
            }

            return mItems;
        }

        #endregion
    }

    class OutboundsExtractionStrategy : ExtractionStrategy
    {

        private TagCloudSettings settings;

        public OutboundsExtractionStrategy(TagCloudSettings settings)
        {
            this.settings = settings;
        }
 
        #region ExtractionStrategy Members

        public List<MappingItem> GetMappingItems(Artifact a)
        {
            // Only text is extracted from the children, with HtmlFetchDepth passed as the depth.
            return ArtifactProcessor.ExtractFromCollection<MappingItem, TextMappingItem>(a.Children, settings.HtmlFetchDepth, ArtifactProcessor.ExtractText);
        }

        #endregion
    }

    class PageHolderExtractionStrategy : ExtractionStrategy
    {
        private readonly TagCloudSettings settings;

        public PageHolderExtractionStrategy(TagCloudSettings settings)
        {
            this.settings = settings;
        }

        #region ExtractionStrategy Members

        public List<MappingItem> GetMappingItems(Artifact a)
        {
            // get Title and description form the searches
            // get text from them (if specified)
            List<MappingItem> mItems = ArtifactProcessor.ExtractFromCollection<MappingItem, TilteDescriptionMappingItem>(a.Children, Math.Max(settings.TitleSummaryFetchDepth, settings.HtmlFetchDepth), ArtifactProcessor.ExtractTitleAndDescription);

            // A null title list ends with null and skips text extraction, while a null text list
            // just leaves the title items.
            if (mItems == null) return null;

            List<MappingItem> texts = ArtifactProcessor.ExtractFromCollection<MappingItem, TextMappingItem>(a.Children, settings.HtmlFetchDepth, ArtifactProcessor.ExtractText);
            if (texts != null)
            {
                mItems.AddRange(texts);
            }

            return mItems;
        }

        #endregion
    }

    /// <summary>
    /// Used if the root folder of an Delicious Plugin is used for clouds
    /// </summary>
    class DeliciousRootTagExtractionStrategy : ExtractionStrategy
    {
        #region ExtractionStrategy Members

        public List<MappingItem> GetMappingItems(Artifact a)
        {
            // Capacity is 5, but exactly one item is added.
            List<MappingItem> mItems = new List<MappingItem>(5);
            mItems.Add(ArtifactProcessor.ExtractDeliciousRoot(a.Children));
            return mItems;
        }

        #endregion
    }
}
