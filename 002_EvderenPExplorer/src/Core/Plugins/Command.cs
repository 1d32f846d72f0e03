/*
 * A command a plugin offers on an element, with a label, an enabled check and an action; CommandEx
 * adds a settable Sender.
 */
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.Core.Plugins
{
    public interface CommandEx : Command
    {
        object Sender { get; set; }
    }

    public interface Command
    {
        string Text
        {
            get;
        }

        bool IsEnabledFor(Element item);

        void ExecuteOn(Element item);

        
    }
}
