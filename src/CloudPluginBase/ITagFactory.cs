using System.Collections.Generic;
using System.Linq;
using Evderen.PExplorer.HTMLParser;
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.CloudPluginBase
{
    /// <summary>
    /// used to create CTag objetects for TagClouds
    /// To change attributes defined in our TagCloud (CTag) this factory needs to be adapted (e.g. CreateTag)
    /// </summary>
    public interface ITagFactory
    {
        /// <summary>
        /// creates a CTag from given attibutes
        /// </summary>
        /// <param name="name"></param>
        /// <param name="frequency"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        CTag CreateTag(string name, int frequency, long date);

        /// <summary>
        /// creates a CTag from given WordIndexDate (used during posting process)
        /// </summary>
        /// <param name="wid"></param>
        /// <returns></returns>
        CTag CreateTag(WordIndexDate wid);

        /// <summary>
        /// creates a list of CTags from given list of WordIndeDates (used during the retrievel process)
        /// </summary>
        /// <param name="wids"></param>
        /// <returns></returns>
        List<CTag> CreateTag(List<WordIndexDate> wids);
    }
}
