namespace Evderen.PExplorer.DeliciousPlugin.DeliciousAPI.ResultSets
{
    /// <summary>
    /// represents a result type
    /// </summary>
    public enum ResultType
    {
        DONE, ITEM_NOT_FOUND, SOMETHING_WENT_WRONG
    }
}
