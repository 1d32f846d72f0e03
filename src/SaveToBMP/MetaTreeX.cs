/*
 * Joins IMetaTreeX with its events; new MetaTreeX() creates a MetaTreeXClass.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    [ComImport, Guid("67E66981-F81A-11D6-BC0F-F7B40157DC26"), CoClass(typeof(MetaTreeXClass))]
    public interface MetaTreeX : IMetaTreeX, IMetaTreeXEvents_Event
    {
    }
}
