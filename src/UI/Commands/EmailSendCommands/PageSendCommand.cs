/*
 * "Email to..." on a page: the page's title and address.
 */
using System.Text;

using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.UI.Commands.EmailSendCommands
{
	internal class PageSendCommand : EmailSendCommand
	{
		/// <summary>
		/// Enabled only for page-type artifacts; the callback is not kept.
		/// </summary>
		public PageSendCommand(MainApplicationFrontendCallback callback)
			: base("EVDEREN::P-Navigator::Page")
		{
		}

		internal override string GetSubject(Artifact artifact)
		{
			return artifact.Name;
		}

		/// <summary>
		/// The body is the page's name, its address and a blank line, all built by AppendArtifact.
		/// </summary>
		internal override string GetBody(Artifact artifact)
		{
			StringBuilder body = new StringBuilder();
			AppendArtifact(body, artifact);
			return body.ToString();
		}
	}
}
