using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace Evderen.PExplorer.CloudPluginBase
{
    /// <summary>
    /// One tag of a cloud shown as text: a word or server with its frequency and date (ticks).
    /// ApplySettings sizes it by its frequency relative to the cloud's range and colours it
    /// through the subclass.
    /// </summary>
    public class CTag : TextBlock
    {
        protected int frequency;
        protected long date;
        protected int relativeFrequency;
        private string tagName;

        public CTag(string name, int frequency, long date)
        {
            this.frequency = frequency;
            this.date = date;
            TagName = name;
        }

        public virtual string TagName
        {
            get { return tagName; }
            set
            {
                tagName = value;
                Text = value;
            }
        }

        public int Frequency
        {
            get { return frequency; }
            set { frequency = value; }
        }

        public long Date
        {
            get { return date; }
        }

        public int RelativeFrequency
        {
            get { return relativeFrequency; }
        }

        /// <summary>
        /// Linear position of the frequency between the cloud's minimum (0) and maximum (100).
        /// </summary>
        protected virtual void CalcRelativeFrequency(CloudSettings settings)
        {
            if (settings.MaxFrequency == settings.MinFrequency)
            {
                relativeFrequency = 50;
            }
            else
            {
                relativeFrequency = (int)(100.0 * (frequency - settings.MinFrequency) / (settings.MaxFrequency - settings.MinFrequency));
            }
        }

        protected virtual void LerpFontColorIntensity(CloudSettings settings, ref Color clr)
        {
        }

        protected virtual void LerpFontColorRGB(CloudSettings settings, ref Color clr)
        {
        }

        public virtual void ApplySettings(CloudSettings settings)
        {
            CalcRelativeFrequency(settings);
            // Searched words keep counts below the cloud's minimum frequency, so the value is held in 0..100.
            relativeFrequency = Math.Max(0, Math.Min(100, relativeFrequency));
            FontSize = settings.MinTagSize + (settings.MaxTagSize - settings.MinTagSize) * relativeFrequency / 100.0;

            Color clr = Colors.Black;
            LerpFontColorRGB(settings, ref clr);
            LerpFontColorIntensity(settings, ref clr);
            Foreground = new SolidColorBrush(clr);
        }
    }
}
