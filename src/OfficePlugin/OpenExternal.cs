/*
 * Internal handler signature that takes the new bool first, then the old one.
 */
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.OfficePlugin
{
    internal delegate void OpenExternal(bool newValue, bool OldValue);
}
