/*
 * COM item interface; its CoClass attribute makes new MTItem() create an MTItemClass.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    [ComImport, Guid("67E66990-F81A-11D6-BC0F-F7B40157DC26"), CoClass(typeof(MTItemClass))]
    public interface MTItem : IMTItem
    {
    }
}
