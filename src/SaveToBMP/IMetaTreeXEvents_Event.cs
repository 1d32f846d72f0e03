/*
 * Declares the sixteen events of the tree control's COM event interface as .NET events. The
 * ComEventInterface attribute links this interface to IMetaTreeXEvents and to
 * IMetaTreeXEvents_EventProvider, whose add and remove methods connect handlers through a sink
 * helper.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComVisible(false) keeps this managed-only interface out of COM, and FHidden marks it as
    /// hidden.
    /// </summary>
    [ComEventInterface(typeof(IMetaTreeXEvents), typeof(IMetaTreeXEvents_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface IMetaTreeXEvents_Event
    {
        event IMetaTreeXEvents_OnClickEventHandler OnClick;
        event IMetaTreeXEvents_OnEndMovingEventHandler OnEndMoving;
        event IMetaTreeXEvents_OnMovingEventHandler OnMoving;
        event IMetaTreeXEvents_OnStartMovingEventHandler OnStartMoving;
        event IMetaTreeXEvents_OnSelectEventHandler OnSelect;
        event IMetaTreeXEvents_OnUnselectEventHandler OnUnselect;
        /// <summary>
        /// Handlers of OnInfoTip, OnCollapsing and OnExpanding receive a ref argument, so the
        /// values they set are passed back through the sink helper.
        /// </summary>
        event IMetaTreeXEvents_OnInfoTipEventHandler OnInfoTip;
        event IMetaTreeXEvents_OnCollapsedEventHandler OnCollapsed;
        event IMetaTreeXEvents_OnCollapsingEventHandler OnCollapsing;
        event IMetaTreeXEvents_OnDblClickEventHandler OnDblClick;
        event IMetaTreeXEvents_OnDeletionEventHandler OnDeletion;
        event IMetaTreeXEvents_OnExpandedEventHandler OnExpanded;
        event IMetaTreeXEvents_OnExpandingEventHandler OnExpanding;
        event IMetaTreeXEvents_OnMouseDownEventHandler OnMouseDown;
        event IMetaTreeXEvents_OnMouseMoveEventHandler OnMouseMove;
        event IMetaTreeXEvents_OnMouseUpEventHandler OnMouseUp;
    }
}
