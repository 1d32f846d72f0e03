/*
 * Holds free text and the newest date seen, so more text can be appended before indexing.
 * GetIndexedTags copies two limits from the settings into the indexer's static properties before
 * every call, then turns the text and date into weighted, dated words.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.HTMLParser;
using Evderen.PExplorer.TagCloudPlugin.Properties;

namespace Evderen.PExplorer.CloudPluginBase
{
  public class TextMappingItem : MappingItem
  {
    private string text;
    private DateTime date;
    public TextMappingItem(string txt, DateTime updateDate)
      : base()
    {
      text = txt;
      date = updateDate;
    }
    /// <summary>
    /// The date stays at DateTime.MinValue, so the first date passed to addValues replaces it.
    /// </summary>
    public TextMappingItem()
    {
      text = "";
    }
    public void addValues(string txt, DateTime dt)
    {
      // Fragments are joined with a period: "abc" plus "def" gives "abc.def", and an empty start
      // gives ".def".
      text = text + "." + txt;
      if (date < dt)
        date = dt;
    }
    public string GetText()
    { return text; }
    public IEnumerable<WordIndexDate> GetIndexedTags()
    {
      TextIndexer.MaxWordsInPhraseLimiter = TCSettings.Default.MaxWordsInPhraseLimiter;
      TextIndexer.FrequencyLimiterMinValue = TCSettings.Default.FrequencyLimiterMinValue;
      return TextIndexer.CreateIndexList(text, date);
    }

  }
}
