/*
 * COM interface over IMTItems; its CoClass attribute makes new MTItems() create an MTItemsClass.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    [ComImport, Guid("7392B312-8C37-4A1E-90B9-EAF746FE9E19"), CoClass(typeof(MTItemsClass))]
    public interface MTItems : IMTItems
    {
    }
}
