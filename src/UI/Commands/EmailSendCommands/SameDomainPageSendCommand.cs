/*
 * "Email to..." on a page's same-domain folder: the other pages of the page's site.
 */
namespace Evderen.PExplorer.UI.Commands.EmailSendCommands
{
	internal class SameDomainPageSendCommand : PageLinksSendCommand
	{
		public SameDomainPageSendCommand(MainApplicationFrontendCallback callback)
			: base("EVDEREN::P-Navigator::SameDomain")
		{
		}
	}
}
