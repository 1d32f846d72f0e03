/*
 * Orders the navigator's context menu: the program's own commands in a fixed order first, then
 * every other command by its text.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.UI.Util
{
    internal class ContextMenuSorter
    {
        private static readonly string[] order =
            {
                "Open in New Tab", "Open in Default Browser", "Open in Default Application", "New Search...",
                "Bookmark This Page...", "Email to...", "Refresh", "Delete"
            };

        /// <summary>
        /// Takes the commands keyed by their text.
        /// </summary>
        public ICollection<Command> GetSortedCommands(Dictionary<string, Command> commands)
        {
            List<Command> sorted = new List<Command>();
            foreach (string text in order)
            {
                if (commands.ContainsKey(text))
                {
                    sorted.Add(commands[text]);
                }
            }
            List<string> rest = new List<string>();
            foreach (string text in commands.Keys)
            {
                if (Array.IndexOf(order, text) < 0)
                {
                    rest.Add(text);
                }
            }
            rest.Sort(StringComparer.CurrentCulture);
            foreach (string text in rest)
            {
                sorted.Add(commands[text]);
            }
            return sorted;
        }
    }
}
