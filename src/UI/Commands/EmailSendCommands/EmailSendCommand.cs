/*
 * "Email to...": opens the mail client's compose window with a subject and a plain-text body
 * made from the selected artifact. Each command serves its own artifact types, so one "Email
 * to..." entry applies to whatever is selected. The subject and body are built from graph
 * artifacts only, so they are made the same way without a window.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.UI.Util;

[assembly: InternalsVisibleTo("Evderen.PExplorer.Tests")]

namespace Evderen.PExplorer.UI.Commands.EmailSendCommands
{
	internal abstract class EmailSendCommand : Command
	{
		private readonly string[] typeNames;

		protected EmailSendCommand(params string[] typeNames)
		{
			this.typeNames = typeNames;
		}

		public string Text
		{
			get { return "Email to..."; }
		}

		public bool IsEnabledFor(Element item)
		{
			Artifact artifact = item as Artifact;
			return artifact != null && Array.IndexOf(typeNames, artifact.Type.Name) >= 0;
		}

		public void ExecuteOn(Element item)
		{
			Artifact artifact = (Artifact)item;
			MAPI mapi = new MAPI();
			mapi.SendMailPopup(GetSubject(artifact), GetBody(artifact));
		}

		internal abstract string GetSubject(Artifact artifact);

		internal abstract string GetBody(Artifact artifact);

		/// <summary>
		/// One artifact as its name, its address and a blank line.
		/// </summary>
		protected static void AppendArtifact(StringBuilder body, Artifact artifact)
		{
			body.AppendLine(artifact.Name);
			body.AppendLine(artifact.Uri);
			body.AppendLine();
		}

		/// <summary>
		/// Lists the children fetched so far, in their order; the ones still being fetched are
		/// not waited for.
		/// </summary>
		protected static void AppendChildren(StringBuilder body, Artifact parent)
		{
			IArtifactEnumerable children = parent.Children;
			if (children == null)
			{
				return;
			}
			for (int i = 0; i < children.FetchedCount; i++)
			{
				AppendArtifact(body, children[i]);
			}
		}
	}
}
