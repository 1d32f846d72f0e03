/*
 * "Email to..." on a web or desktop search: the search's query and its results.
 */
using System.Text;

using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.UI.Commands.EmailSendCommands
{
	internal class SearchSendCommand : EmailSendCommand
	{
		/// <summary>
		/// One command covers both the web query type and the desktop search type; the callback is
		/// not kept.
		/// </summary>
		public SearchSendCommand(MainApplicationFrontendCallback callback)
			: base("EVDEREN::P-Navigator::Query", "EVDEREN::P-Navigator::Desktop::Search")
		{
		}

		/// <summary>
		/// A search named maps gives "Search results for maps".
		/// </summary>
		internal override string GetSubject(Artifact artifact)
		{
			return "Search results for " + artifact.Name;
		}

		/// <summary>
		/// The body is the subject with a colon, a blank line, and then each result fetched so far.
		/// </summary>
		internal override string GetBody(Artifact artifact)
		{
			StringBuilder body = new StringBuilder();
			body.AppendLine(GetSubject(artifact) + ":");
			body.AppendLine();
			AppendChildren(body, artifact);
			return body.ToString();
		}
	}
}
