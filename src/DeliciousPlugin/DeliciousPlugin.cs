/*
 * Connects a bookmark service to the program's artifact graph: a single shared root artifact has
 * tag artifacts as children, and each tag has bookmarked pages as children, fetched page by page
 * through one static DeliciousWrapper. The wrapper, the login flag and the root are static, so
 * every instance of the plugin shares them. ChangeCredential replaces the wrapper and can verify
 * and store credentials. GetConnected picks the loader by artifact type and turns service and
 * authorization failures into a renamed, flagged root instead of an exception. Create and
 * DeleteBookmark change bookmarks through the wrapper and then refresh the affected tag artifacts
 * so the graph reloads them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using Evderen.PExplorer.Controls.Util;
using Evderen.PExplorer.Core;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Collections;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.DeliciousPlugin.Controls;
using Evderen.PExplorer.DeliciousPlugin.DeliciousAPI.ResultSets;
using Evderen.PExplorer.DocumentManager;
using Evderen.PExplorer.DeliciousPlugin.Commands;
using Evderen.PExplorer.DeliciousPlugin.Exceptions;
using Evderen.PExplorer.FrontendPlugin;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.FrontendPlugin.Properties;

namespace Evderen.PExplorer.DeliciousPlugin
{
	// The jobs of the plugin; the program loads DeliciousPluginWithSettings, which adds the options
	// page (see there why the two are apart).
	public abstract class DeliciousPlugin : Plugin, ArtifactProviderNaturalPaged,
		AttributeProvider,
		ArtifactCreator,
		ArtifactDeleter,
		CachingPolicy
	{
		/// <summary>
		/// AppliesTo, GetConnected, GetConnectedCount and GetAvailableCommands compare artifacts
		/// against these type names, so changing a string here changes which artifacts the plugin
		/// serves.
		/// </summary>
		public static readonly ArtifactType ArtifactTypeDeliciousRoot = ArtifactType.ForName("EVDEREN::P-Navigator::Delicious::Root");
		public static readonly ArtifactType ArtifactTypeDeliciousTag = ArtifactType.ForName("EVDEREN::P-Navigator::Delicious::Tag");
		public static readonly ArtifactType ArtifactTypePage = ArtifactType.ForName("EVDEREN::P-Navigator::Page");
		public static readonly ArtifactType ArtifactTypeError = ArtifactType.ForName("EVDEREN::P-Navigator::Delicious::Error");
		/// <summary>
		/// Set in the static constructor; descriptionAttribute and iconAttribute start as null and
		/// are filled by RegisterAttributes once the root sits in a graph that has an attribute
		/// registry.
		/// </summary>
		public static readonly AttributeType countAttrubute;
		public static readonly AttributeType tagsAttribute;
		public static readonly AttributeType othersAttribute;
		public static AttributeType descriptionAttribute;
		internal static AttributeType iconAttribute;
		internal static readonly AttributeType serviceUnavailableAttribute;
		/// <summary>
		/// What GetAttributes returns: Count, Tags and ServiceUnavailable, in that order.
		/// </summary>
		private static readonly AttributeType[] attributes;
		public static readonly string pluginName = "EVDEREN Delicious Plugin";
		private static readonly string urlRoot = "pex://del.icio.us/";
		/// <summary>
		/// Children per page for both tags and posts; page 2 asks for items 200 up to 300.
		/// </summary>
		private readonly int _pageSize = 100;
		/// <summary>
		/// The one root shared by all instances; its Name is rewritten to show the user, the login
		/// state or an outage, and the ServiceUnavailable flag is stored on it.
		/// </summary>
		public static readonly Artifact DeliciousRoot = new Artifact(ArtifactTypeDeliciousRoot.Name, "del.icio.us", urlRoot);

		private static bool loadAll = false;
		private static bool _isLoggedIn = false;
		private static DeliciousWrapper _deliciousWrapper = null;
		public static int LoadDepth => loadAll ? 1 : 0;

		public int PageSize => _pageSize;
		public static bool IsLoggedIn { get { return _isLoggedIn; } }
		/// <summary>
		/// The first read builds a wrapper from the stored credentials, so readers get a wrapper
		/// even before any login.
		/// </summary>
		private static DeliciousWrapper DeliciousWrapper
		{
			get
			{
				if (_deliciousWrapper == null)
				{
					CreateDefaultDeliciousWrapper();
				}
				return _deliciousWrapper;
			}
			set => _deliciousWrapper = value;
		}



		static DeliciousPlugin()
		{
			countAttrubute = AttributeTypesRegistry.Instance.GetOrCreate("Count", "int", false, false);
			tagsAttribute = AttributeTypesRegistry.Instance.GetOrCreate("Tags", "string", false, false);
			othersAttribute = AttributeTypesRegistry.Instance.GetOrCreate("Others", "int", false, false);
			descriptionAttribute = null;
			iconAttribute = null;
			serviceUnavailableAttribute = AttributeTypesRegistry.Instance.GetOrCreate("ServiceUnavailable", "bool", true, false);
			attributes = new[] { countAttrubute, tagsAttribute, serviceUnavailableAttribute };

			// The icon is a WPF image made of a System.Drawing bitmap, both of them Windows only; in a
			// method of its own, so that elsewhere (the tests on Linux) the plugin loads without it.
			if (OperatingSystem.IsWindows())
				RegisterIcon();
		}

		private static void RegisterIcon()
		{
			ImageStorage.AddSource(DeliciousRoot.Type.Name, ImageStorage.GetImageSourceFormat(FrontendPlugin.Resources.delicious, System.Drawing.Imaging.ImageFormat.Png));
		}

		/// <summary>
		/// The login flag is cleared first, so a failed check leaves the plugin logged out. When
		/// test is set and the check fails, the call repeats itself with empty credentials and no
		/// test, leaving an empty wrapper. On success the login is saved, with the password only if
		/// SavePassword is on. Without test the flag stays false until GetConnectedRoot checks the
		/// credentials of a wrapper that is not yet Loaded.
		/// </summary>
		public static void ChangeCredential(string login, string password, bool test)
		{
			_isLoggedIn = false;
			DeliciousWrapper = new DeliciousWrapper(login, password);
			if (test)
			{
				_isLoggedIn = DeliciousWrapper.CheckCredential();
				if (!_isLoggedIn)
				{
					ChangeCredential("", "", false);
					return;
				}
				if (DeliciousSettings.Default.SavePassword)
				{
					CredentialManager.SaveCredentials(login, password);
				}
				else
				{
					CredentialManager.SaveCredentials(login, "");
				}
			}
		}

		public static void ChangeCredential(string login, string password)
		{
			ChangeCredential(login, password, true);
		}

		/// <summary>
		/// Marks the user as logged in without asking the service.
		/// </summary>
		public static void ChangeCredentialNoCheck(string login, string password)
		{
			ChangeCredential(login, password, false);
			_isLoggedIn = true;
		}

		/// <summary>
		/// The username is logged before the wrapper is replaced by an empty one; stored
		/// credentials are left as they are.
		/// </summary>
		public static void LogOut()
		{
			Logging.Info("BOOKMARKING: del.icio.us - Logging OUT: username: " + DeliciousWrapper.Username);
			ChangeCredential("", "", false);
		}

		/// <summary>
		/// Stored credentials are used only when LoginAtStartup is on; otherwise the wrapper gets
		/// an empty login and password.
		/// </summary>
		private static void CreateDefaultDeliciousWrapper()
		{
			CredentialManager.Credential credential = CredentialManager.GetUserCredential();
			if (credential != null && DeliciousSettings.Default.LoginAtStartup)
			{
				string user = credential.Username;
				string pass = credential.Password;
				_deliciousWrapper = new DeliciousWrapper(user, pass);
			}
			else
			{
				_deliciousWrapper = new DeliciousWrapper("", "");
			}
		}

		/// <summary>
		/// The post is rebuilt from the artifact's attributes, so its Tags value decides which tag
		/// artifacts are refreshed afterwards.
		/// </summary>
		public static void DeleteBookmark(Artifact bookmark)
		{
			Logging.Info("BOOKMARKING: del.icio.us - Deleting bookmark: " + bookmark.Uri);
			Post post = ArtifactToPost(bookmark);
			DeliciousWrapper.Delete(post.href, post.tag);
			RefreshDeletedTags(ParseTags(post.tag));
			Logging.Info("BOOKMARKING: del.icio.us - Bookmark deleted: " + bookmark.Uri);
		}

		/// <summary>
		/// A tag whose artifact is missing, or whose children were just the one deleted bookmark,
		/// counts as gone. Only the first such tag deletes its artifact and refreshes the root;
		/// later ones are not deleted one by one. Other tags reload their own children. Example:
		/// tags "a b", where a has 1 child and b has 5, delete a, refresh the root, then refresh b.
		/// </summary>
		private static void RefreshDeletedTags(Tag[] tags)
		{
			// Null Children means the root was never expanded, so there is nothing loaded to
			// refresh.
			if (DeliciousRoot.Children == null)
			{
				return;
			}
			bool deleted = false;
			foreach (var t in tags)
			{
				Artifact tagArt = DeliciousRoot.Children.FirstOrDefault(x => x.Name == t.tag);
				if (tagArt == null || (tagArt.Children != null && tagArt.Children.Count == 1))
				{
					if (!deleted)
					{
						if (tagArt != null)
						{
							((ArtifactDeleter)DeliciousRoot.Graph).Delete(tagArt);
						}
						DeliciousRoot.Graph.Refresh(DeliciousRoot, ElementUpdateKind.Children);
						deleted = true;
					}
				}
				else
				{
					DeliciousRoot.Graph.Refresh(tagArt, ElementUpdateKind.Children);
				}
			}
		}

		/// <summary>
		/// A tag with no artifact yet refreshes the root so the new tag appears; a known tag
		/// reloads only its own posts.
		/// </summary>
		private static void RefreshTags(Tag[] tags)
		{
			if (DeliciousRoot.Children == null)
			{
				return;
			}
			foreach (var t in tags)
			{
				var tagArt = DeliciousRoot.Children.FirstOrDefault(x => x.Name == t.tag);
				if (tagArt == null)
				{
					DeliciousRoot.Graph.Refresh(DeliciousRoot, ElementUpdateKind.Children);
				}
				else
				{
					DeliciousRoot.Graph.Refresh(tagArt, ElementUpdateKind.Children);
				}
			}
		}

		public static void Refresh(Artifact artifact)
		{
			IProjectGraph g = artifact.Graph;
			g.Refresh(artifact, ElementUpdateKind.Children);
		}

		/// <summary>
		/// Returns null while the service is flagged unavailable or the user is not logged in. The
		/// first call on an unloaded wrapper checks the credentials and loads everything. A page is
		/// a slice of the tag list: with 250 tags, page 2 gives start 200 and end min(300, 250) =
		/// 250, so 50 children. On success the root is renamed to show the username.
		/// </summary>
		private Artifact[] GetConnectedRoot(Artifact item, int page)
		{
			if (IsServiceUnavailable())
			{
				return null;
			}
			RegisterAttributes();
			if (!DeliciousWrapper.Loaded)
			{
				_isLoggedIn = DeliciousWrapper.CheckCredential();
				if (IsLoggedIn)
				{
					DeliciousWrapper.LoadAll();
				}
			}
			if (!IsLoggedIn)
			{
				if (!item.Name.Contains("(Please Login)"))
				{
					item.Name = "del.icio.us (Please Login)";
				}
				return null;
			}
			Tag[] tags = DeliciousWrapper.GetTags();
			int start = page * PageSize;
			int end = Math.Min((page + 1) * PageSize, tags.Length);
			Artifact[] children = new Artifact[end - start];
			for (int i = start, c = 0; i < end; i++, c++)
			{
				children[c] = TagToArtifact(tags[i]);
			}
			item.Name = "del.icio.us";
			item.Name += " [" + DeliciousWrapper.Username + "]";
			return children;
		}

		/// <summary>
		/// Returns early until the root is attached to a graph with a registry. The Description
		/// type is looked up, and Display.Icon is created if missing, each only while still null.
		/// </summary>
		private static void RegisterAttributes()
		{
			if (DeliciousRoot.Graph == null || DeliciousRoot.Graph.AttributeRegistry == null)
			{
				return;
			}
			if (descriptionAttribute == null)
			{
				descriptionAttribute = DeliciousRoot.Graph.AttributeRegistry.ForName("Description");
			}
			if (iconAttribute == null)
			{
				iconAttribute = DeliciousRoot.Graph.AttributeRegistry.GetOrCreate("Display.Icon", "string");
			}
		}

		/// <summary>
		/// The end index is not capped here, and the array is sized by what the wrapper returns, so
		/// the last page can be shorter than PageSize.
		/// </summary>
		private Artifact[] GetConnectedTag(Artifact item, int page)
		{
			Tag tag = new Tag
			{
				tag = item.Name
			};
			int start = page * PageSize;
			int end = (page + 1) * PageSize;
			Post[] posts = DeliciousWrapper.GetPosts(tag.tag, start, end);
			Artifact[] children = new Artifact[posts.Length];
			for (int i = 0; i < children.Length; i++)
			{
				children[i] = PostToArtifact(posts[i]);
			}
			return children;
		}

		/// <summary>
		/// The tag name is both the artifact name and the URI suffix; the tag's count goes into the
		/// Count attribute.
		/// </summary>
		private static Artifact TagToArtifact(Tag tag)
		{
			Artifact a = new Artifact(ArtifactTypeDeliciousTag.Name, tag.tag, urlRoot + tag.tag);
			a[countAttrubute] = new AttributeValue(countAttrubute, tag.count);
			return a;
		}

		/// <summary>
		/// The post's description becomes the name and its href the URI; the extended text goes to
		/// Description, and the icon name comes from the document strategy chosen by the URI.
		/// </summary>
		private static Artifact PostToArtifact(Post post)
		{
			Artifact art = new Artifact(ArtifactTypePage.Name, post.description, post.href);
			art[tagsAttribute] = new AttributeValue(tagsAttribute, post.tag);
			art[othersAttribute] = new AttributeValue(othersAttribute, post.others);
			art[descriptionAttribute] = new AttributeValue(descriptionAttribute, post.extended);
			art[iconAttribute] = new AttributeValue(iconAttribute, GetIconName(post.href, art.Type.Name));
			return art;
		}

		private static string GetIconName(string uri, string type)
		{
			DocumentStrategy ds = DocumentStrategy.DocumentStrategyFromUri(uri);
			return ds.GetIconName(type);
		}

		/// <summary>
		/// Inverse of PostToArtifact; a missing Tags, Description or Others value becomes an empty
		/// string.
		/// </summary>
		private static Post ArtifactToPost(Artifact art)
		{
			Post post = new Post
			{
				description = art.Name,
				href = art.Uri,
				tag = art[tagsAttribute].Value != null ? art[tagsAttribute].Value.ToString() : "",
				extended = art[descriptionAttribute].Value != null ? art[descriptionAttribute].Value.ToString() : "",
				others = art[othersAttribute].Value != null ? art[othersAttribute].Value.ToString() : ""
			};
			return post;
		}

		/// <summary>
		/// Splits on runs of whitespace, so "a  b\tc" yields a, b and c, and an empty string yields
		/// an empty array.
		/// </summary>
		private static Tag[] ParseTags(string tagsStr)
		{
			MatchCollection mc = Regex.Matches(tagsStr, @"[^\s]+");
			List<Tag> tags = new List<Tag>();
			foreach (Match m in mc)
			{
				tags.Add(new Tag { tag = m.Value });
			}
			return tags.ToArray();
		}

		public bool AppliesTo(Element item)
		{
			return item is Artifact && (item.TypeName == ArtifactTypeDeliciousRoot.Name || item.TypeName == ArtifactTypeDeliciousTag.Name || item.TypeName == "EVDEREN::P-Navigarot::MyBookmarks");
		}

		public string PluginName => pluginName;

		/// <summary>
		/// A null flag counts as available.
		/// </summary>
		private bool IsServiceUnavailable()
		{
			AttributeValue serviceUnavailable = DeliciousRoot[serviceUnavailableAttribute];
			if (serviceUnavailable.Value != null && (bool) serviceUnavailable.Value)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// No commands at all while the service is down; the root gets Log Out or Change Login
		/// depending on the login flag, and the delete command is added for every item.
		/// </summary>
		public Command[] GetAvailableCommands(Element item)
		{
			var result = new List<Command>();

			Artifact art = item as Artifact;

			if (IsServiceUnavailable())
			{
				return result.ToArray();
			}

			if (art != null && art.Type.Name == ArtifactTypeDeliciousRoot.Name)
			{
				if (IsLoggedIn)
				{
					result.Add(new LogOutCommand(art.Graph));
				}
				else
				{
					result.Add(new ChangeLoginCommand(art.Graph));
				}
			}
			result.Add(new DeleteBookmarkCommand()); // enabled for posts only

			return result.ToArray();
		}

		/// <summary>
		/// Only artifacts built by PostToArtifact carry a Tags value, so it marks a bookmark.
		/// </summary>
		public bool IsDeliciousPost(Artifact art)
		{
			return art[tagsAttribute].Value != null;
		}

		public AttributeType[] GetAttributes()
		{
			return attributes;
		}

		public List<AttributeValue> GetAttributes(Element item)
		{
			return new List<AttributeValue>();
		}

		public object GetAttributeValue(Element item, AttributeType attributeType)
		{
			if (item[attributeType].Value != null)
			{
				return item[attributeType].Value;
			}
			return null;
		}

		/// <summary>
		/// Setting ServiceUnavailable also renames the root, whichever item is passed, and the
		/// value must be a bool or the cast throws.
		/// </summary>
		public void SetAttributeValue(Element item, AttributeType attributeType, object value)
		{
			if (attributeType.Name == serviceUnavailableAttribute.Name)
			{
				if ((bool)value)
				{
					DeliciousRoot.Name = "del.icio.us (Service Unavailable)";
				}
				else
				{
					DeliciousRoot.Name = "del.icio.us";
				}
				item[attributeType] = new AttributeValue(attributeType, value);
				return;
			}
			item[attributeType] = new AttributeValue(attributeType, value);
		}

		public bool IsReadOnly(Element item, AttributeType attributeType)
		{
			return !attributeType.CanEdit;
		}

		public object[] GetAttributeTypeValues(AttributeType attr)
		{
			return null;
		}

		/// <summary>
		/// When the URI is already bookmarked, its old tags join the new ones, so tags the bookmark
		/// had before are refreshed too. The wrapper is sent only the new tag string. Failures are
		/// logged and rethrown before the graph is touched. Existing tag artifacts reload their
		/// posts, and a new tag with no artifact makes the root reload. The returned artifact is
		/// new and not taken from the graph.
		/// </summary>
		public Artifact Create(string newName, ArtifactType type, string uri, Artifact after, RelationType conectionType, Dictionary<string, object> newAttributes)
		{
			Artifact newArt = new Artifact(type.Name, newName, uri);
			List<object> changed = new List<object>();
			List<string> allTags = new List<string>();
			// Util.ParseTags yields strings, unlike the private ParseTags, which yields Tag
			// objects.
			string newTagsStr = (newAttributes.ContainsKey("Tags") ? newAttributes["Tags"].ToString() : "");
			allTags.AddRange(Util.ParseTags(newTagsStr));

			string newDescription = (newAttributes.ContainsKey("Description") ? newAttributes["Description"].ToString() : "");
			Logging.Info("BOOKMARKING: del.icio.us - Adding bookmark");
			try
			{
				if (DeliciousWrapper.Contains(uri))
				{
					Post post = DeliciousWrapper.GetPost(uri);
					foreach (string s in Util.ParseTags(post.tag))
					{
						if (!allTags.Contains(s))
						{
							allTags.Add(s);
						}
					}
				}
				DeliciousWrapper.AddChecked(uri, newName, newDescription, newTagsStr);
				Logging.Info("BOOKMARKING: del.icio.us - Bookmark added");
			}
			catch (BackendException ex)
			{
				Logging.Error(ex, "Failed to add bookmark");
				throw;
			}
			catch (SomethingWentWrongException e)
			{
				Logging.Error(e);
				throw;
			}
			if (DeliciousRoot.Children != null)
			{
				foreach (string t in allTags)
				{
					Artifact existing = DeliciousRoot.Children.FirstOrDefault(x => x.Name == t);
					if (existing != null)
					{
						DeliciousRoot.Graph.Refresh(existing, ElementUpdateKind.Children, 1);
					}
				}
				foreach (var t in ParseTags(newTagsStr))
				{
					Artifact tagArt = DeliciousRoot.Children.FirstOrDefault(x => x.Name == t.tag);
					if (tagArt == null)
					{
						DeliciousRoot.Graph.Refresh(DeliciousRoot, ElementUpdateKind.Children);
					}
				}
			}
			DeliciousRoot.Graph.Notifier.Notify(new ElementUpdateArgs(DeliciousRoot, ElementUpdateKind.Children, ElementUpdateWay.ArtifactAdded, changed));

			return newArt;
		}

		/// <summary>
		/// Deleting from the graph goes through the same command as the menu.
		/// </summary>
		public void Delete(Artifact item)
		{
			DeleteBookmarkCommand cmd = new DeleteBookmarkCommand();
			cmd.ExecuteOn(item);
		}

		/// <summary>
		/// Artifacts of other types get null. The MyBookmarks type has the root as its only child.
		/// </summary>
		public Artifact[] GetConnected(Artifact item, int page)
		{

			try
			{
				Logging.Info($"BOOKMARING: del.icio.us: GetConnected() for {item} - page={page}");

				if (item.Type.Name == "EVDEREN::P-Navigarot::MyBookmarks")
				{
					return new Artifact[] { DeliciousRoot };
				}
				if (item.Type.Name == ArtifactTypeDeliciousRoot.Name)
				{
					return GetConnectedRoot(item, page);
				}
				if (item.Type.Name == ArtifactTypeDeliciousTag.Name)
				{
					return GetConnectedTag(item, page);
				}
			}
			catch (ServiceUnavailableException)
			{
				DeliciousRoot[serviceUnavailableAttribute] = new AttributeValue(serviceUnavailableAttribute, true);
				if (item != DeliciousRoot)
				{
					DeliciousRoot.Graph.Refresh(DeliciousRoot, ElementUpdateKind.Children);
				}
				return null;
			}
			catch (AuthorizationException)
			{
				if (DeliciousRoot.Name != "del.icio.us (Please Login)")
				{
					LogOut();
					DeliciousRoot.Name = "del.icio.us (Please Login)";
					DeliciousRoot.Graph.Refresh(DeliciousRoot, ElementUpdateKind.Children);
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// A tag counts its posts and the root counts its tags; other types and both failure kinds
		/// give 0.
		/// </summary>
		public int GetConnectedCount(Artifact item)
		{
			try
			{
				if (item.Type.Name == ArtifactTypeDeliciousTag.Name)
				{
					return DeliciousWrapper.GetPostCount(item.Name);
				}
				if (item.Type.Name == ArtifactTypeDeliciousRoot.Name)
				{
					return DeliciousWrapper.GetTags().Length;
				}
				return 0;
			}
			catch (AuthorizationException)
			{
				return 0;
			}
			catch (ServiceUnavailableException)
			{
				return 0;
			}
		}

		CachingKind CachingPolicy.GetCachingKind(Artifact item)
		{
			return CachingKind.Parallel;
		}

		/// <summary>
		/// Each read builds a new settings form.
		/// </summary>
		public System.Windows.Controls.Control SettingsControl => new SettingsForm();
	}
}
