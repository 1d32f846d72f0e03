/*
 * Pairs each tag with the count at the same position and yields it as a weighted word stamped with
 * the current time. addValues and GetText do nothing, because the tags arrive already counted.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.TagCloudPlugin.Properties;
using Evderen.PExplorer.HTMLParser;

namespace Evderen.PExplorer.CloudPluginBase
{
  public class DeliciousRootMappingItem : MappingItem
  {
    private List<string> tags;
    private List<int> counts;
    public DeliciousRootMappingItem(List<string> Tags, List<int> Counts)
      : base()
    {
      // Tags and counts are matched by index, so both lists must be the same length.
      if (Tags.Count != Counts.Count)
        throw new ArgumentException("number of tags and freqs don't match");
      // The lists are stored by reference, not copied.
      tags = Tags;
      counts = Counts;
    }

    public IEnumerable<WordIndexDate> GetIndexedTags()
    {
      List<WordIndexDate> list = new List<WordIndexDate>(tags.Count);
      List<string>.Enumerator ie1 = tags.GetEnumerator();
      List<int>.Enumerator ie2 = counts.GetEnumerator();
      // Enumeration stops at the end of the shorter list.
      while (ie1.MoveNext() && ie2.MoveNext())
      {
        // Each entry reads DateTime.Now separately.
        list.Add(new WordIndexDate(ie1.Current, ie2.Current, DateTime.Now));
      }
      return list;
    }

    public void addValues(string txt, DateTime dt)
    {}

    public string GetText()
    { return ""; }
  }
}
