using System;
using System.Collections.Generic;
using System.Linq;
using Evderen.PExplorer.CloudPluginBase;
using System.Windows.Media;
using Evderen.PExplorer.TagCloudPlugin;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    class ServerCloudTag : CTag
    {
        public bool SizeDefined;

        public ServerCloudTag(string name, int frequency, long date)
            : base(name, frequency, date)
        {

        }

        public string ActualURI { get; set; }

        public override string TagName
        {
            get
            {
                return base.TagName;
            }
            set
            {
                ActualURI = value; 
                if (value.StartsWith("www."))
                    base.TagName = value.Remove(0, 4);
                else
                    base.TagName = value;
            }
        }
        protected override void CalcRelativeFrequency(CloudSettings settings)
        {
            // All tags share one frequency, so the range is zero; the midpoint 50 avoids dividing
            // by it.
            if (settings.MinFrequency == settings.MaxFrequency)
            {
                relativeFrequency = 50;
            }
            else
            {
                double max = settings.MaxFrequency;
                double min = settings.MinFrequency;
                double cur = frequency;

                //Calculates RelativeFrequency
                //Formula: (cur-min) / (max-min)
                double rel = (cur - min) / (max - min) * 1000;

                // Adding one keeps the logarithm defined at the minimum: rel runs 1 to 1001, so
                // the log ratio runs 0 to 1 whatever the base. E.g. min 2, max 12, cur 7 gives
                // 500, then 501, then about 0.90, so relativeFrequency is 89.
                rel = rel + 1;
                double b = 2.0;
                relativeFrequency = (int)(((Math.Log(rel, b) / Math.Log(1001, b)) * 100));
            }
        }

        protected override void LerpFontColorIntensity(CloudSettings settings, ref Color clr)
        {
            // Frequency does not affect intensity here; alpha is always forced to fully opaque.
            clr.ScA = 1;
        }

        protected override void LerpFontColorRGB(CloudSettings settings, ref Color clr)
        {
            ServerCloudSettings scs = (ServerCloudSettings)settings;
            this.Background = new SolidColorBrush(Colors.Transparent);
            // Checks run from the shortest window outward, so a date in the last week takes index
            // 0 although it also falls in the last month; anything older than a year gets index 4.
            if (DateManipulator.IsLastWeek(date))
                clr = scs.ColorLookup[0];
            else if (DateManipulator.IsLastMonth(date))
                clr = scs.ColorLookup[1];
            else if (DateManipulator.IsLastQuartal(date))
                clr = scs.ColorLookup[2];
            else if (DateManipulator.IsLastYear(date))
                clr = scs.ColorLookup[3];
            else
                clr = scs.ColorLookup[4];
        }
    }

    class ServerTagFactory : ITagFactory
    {

        public CTag CreateTag(string name, int frequency, long date)
        {
            return new ServerCloudTag(name, frequency, date);
        }

        public CTag CreateTag(HTMLParser.WordIndexDate wid)
        {
            return new ServerCloudTag(wid.Word, wid.Count, wid.Date);
        }

        /// <summary>
        /// Keeps the input order; an empty input gives an empty list.
        /// </summary>
        public List<CTag> CreateTag(List<HTMLParser.WordIndexDate> wids)
        {
            List<CTag> list = new List<CTag>();
            foreach (HTMLParser.WordIndexDate wid in wids)
                list.Add(CreateTag(wid));
            return list;
        }

        public ServerTagFactory()
        {
            
        }
    }
}
