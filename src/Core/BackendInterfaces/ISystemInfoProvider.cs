/*
 * Exposes named values: each name listed in PropertyNames can be passed to GetProperty.
 */
using System.Collections.Generic;

namespace Evderen.PExplorer.Core.BackendInterfaces
{
    public interface ISystemInfoProvider
    {
        System.Collections.Generic.ICollection<string> PropertyNames
        {
            get;
        }

        object GetProperty(string name);
    }
}
