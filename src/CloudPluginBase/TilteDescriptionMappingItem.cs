/*
 * Holds a summary and its newest date; addValues appends further text with a period and keeps the
 * later date. GetIndexedTags sets the indexer's static phrase and frequency limits from the
 * settings on each call, then indexes the accumulated text with that date.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.HTMLParser;
using Evderen.PExplorer.TagCloudPlugin.Properties;

namespace Evderen.PExplorer.CloudPluginBase
{
  public class TilteDescriptionMappingItem : MappingItem
  {
    private string text;
    private DateTime date;
    public TilteDescriptionMappingItem(string summary, DateTime updateDate)
      : base()
    {
      text = summary;
      date = updateDate;
    }
    public IEnumerable<WordIndexDate> GetIndexedTags()
    {
      TextIndexer.MaxWordsInPhraseLimiter = TCSettings.Default.MaxWordsInPhraseLimiter;
      TextIndexer.FrequencyLimiterMinValue = TCSettings.Default.FrequencyLimiterMinValue;
      return TextIndexer.CreateIndexList(text, date);
    }

    /// <summary>
    /// Text is joined as "old.new", and the date only ever moves forward.
    /// </summary>
    public void addValues(string txt, DateTime dt)
    {
      text = text + "." + txt;
      if (date < dt)
        date = dt;
    }

    public string GetText()
    { return text; }
  }
}
