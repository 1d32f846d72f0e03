/*
 * "Email to..." on one of a page's link folders (inbound links, outbound links, same domain):
 * the page's title and address, then the links in the folder.
 */
using System.Text;

using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.UI.Commands.EmailSendCommands
{
	internal abstract class PageLinksSendCommand : EmailSendCommand
	{
		protected PageLinksSendCommand(string typeName)
			: base(typeName)
		{
		}

		/// <summary>
		/// The folder's parent is its page, e.g. "Outbound links of Example Domain".
		/// </summary>
		internal override string GetSubject(Artifact artifact)
		{
			return artifact.Name + " of " + artifact.Parent.Name;
		}

		internal override string GetBody(Artifact artifact)
		{
			StringBuilder body = new StringBuilder();
			body.AppendLine(GetSubject(artifact) + ":");
			body.AppendLine(artifact.Parent.Uri);
			body.AppendLine();
			AppendChildren(body, artifact);
			return body.ToString();
		}
	}
}
