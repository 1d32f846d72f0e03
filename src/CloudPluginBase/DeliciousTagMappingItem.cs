/*
 * Splits every stored tag string on spaces and yields each word with weight 1 and the current
 * time. Text and dates from addValues are ignored.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.TagCloudPlugin.Properties;
using Evderen.PExplorer.HTMLParser;

namespace Evderen.PExplorer.CloudPluginBase
{
  public class DeliciousTagMappingItem : MappingItem
  {
    private List<string> tags;  
    public DeliciousTagMappingItem(List<string> Tags)
      : base()
    {      
      tags = Tags;      
    }

    public IEnumerable<WordIndexDate> GetIndexedTags()
    {
      List<WordIndexDate> list = new List<WordIndexDate>();
      string[] s;
      foreach(string si in tags)
      {
        // "web design" yields "web" and "design", and two spaces in a row yield an empty word.
        s=si.Split(new Char[] { ' '});
        foreach(string t in s)
          list.Add(new WordIndexDate(t, 1, DateTime.Now));
      }
      return list;
    }

    public void addValues(string txt, DateTime dt)
    {}

    public string GetText()
    { return ""; }
  }
}
