// Stands in for IniFileElement and IniFileValue of the Gajatko ini-file library: the types the
// callers' GetValue helpers name (Key is the only member they read).
namespace Gajatko.IniFiles
{
    public class IniFileElement
    {
    }

    public class IniFileValue : IniFileElement
    {
        public string Key { get; }
    }
}
