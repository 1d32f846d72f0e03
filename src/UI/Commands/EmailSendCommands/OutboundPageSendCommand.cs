/*
 * "Email to..." on a page's outbound links: the links found in the page.
 */
namespace Evderen.PExplorer.UI.Commands.EmailSendCommands
{
	internal class OutboundPageSendCommand : PageLinksSendCommand
	{
		public OutboundPageSendCommand(MainApplicationFrontendCallback callback)
			: base("EVDEREN::P-Navigator::OutgoingLink")
		{
		}
	}
}
