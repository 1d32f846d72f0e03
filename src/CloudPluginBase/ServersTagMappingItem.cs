/*
 * Takes three parallel lists of servers, dates and coefficients and hands them to the indexer's
 * link routine to build the weighted words. addValues and GetText are no-ops, so only the
 * constructor data is used.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.HTMLParser;
using Evderen.PExplorer.TagCloudPlugin.Properties;

namespace Evderen.PExplorer.CloudPluginBase
{
  public class ServersTagMappingItem : MappingItem
  {
    private List<string> servers;
    private List<long> dates;
    private List<int> coeficiens;
    public ServersTagMappingItem(List<string> Servers, List<long> Dates, List<int> Coeficiens)
      : base()
    {
      // The lists are matched by index, so any difference in length is rejected here.
      if (Servers.Count != Dates.Count || Servers.Count != Coeficiens.Count)
        throw new Exception("Server and date data don't match");
      servers = Servers;
      dates = Dates;
      coeficiens = Coeficiens;
    }

    public IEnumerable<WordIndexDate> GetIndexedTags()
    {
      return TextIndexer.CreateLinksIndexList(servers, dates, coeficiens);
    }

    public void addValues(string txt, DateTime dt)
    {}

    public string GetText()
    { return ""; }
  }
}
