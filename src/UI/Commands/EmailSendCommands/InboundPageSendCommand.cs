/*
 * "Email to..." on a page's inbound links: the pages that link to it.
 */
namespace Evderen.PExplorer.UI.Commands.EmailSendCommands
{
	internal class InboundPageSendCommand : PageLinksSendCommand
	{
		public InboundPageSendCommand(MainApplicationFrontendCallback callback)
			: base("EVDEREN::P-Navigator::IncomingLink")
		{
		}
	}
}
