/*
 * The del.icio.us plugin as the program loads it: the jobs of DeliciousPlugin and its page of the
 * options dialog (SettingsControl). The runtime resolves the WPF type of ISettingsProvider on
 * loading a class that implements it, so the jobs sit in a class of their own that loads without
 * WPF (the tests on Linux run them through it); being abstract, only this one is made a plugin.
 */
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.DeliciousPlugin
{
    public class DeliciousPluginWithSettings : DeliciousPlugin, ISettingsProvider
    {
    }
}
