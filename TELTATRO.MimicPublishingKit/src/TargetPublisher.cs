/*
 * Gives string lookups bound to this assembly's resource type and a controller that publishes a
 * project's output. TargetPublisher resolves the output folders, using the current movie instead
 * of the project for a temporary project. Run edits a deep copy of the project's
 * Destinations/Destination XML through a property bag shown in PublishingDialog, which uploads as
 * part of accepting. After OK, the original node is replaced only if the XML text changed, and the
 * change is then flagged in an open editor or saved directly when the source file is writable.
 */
#region Using directives

using System;
using System.Xml;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.MimicProjectKit;

#endregion Using directives

namespace TELTATRO.MimicPublishingKit
{
	/// <summary>
	/// Each helper passes typeof(StringResources) to StringManager, so lookups are tied to this
	/// type.
	/// </summary>
	internal abstract class StringResources : StringManager
	{
		public static string Get(int id, string s)
		{
			return StringManager.Get(typeof(StringResources), id, s);
		}

		public static string Get(StringList langs, int id, string s)
		{
			return StringManager.Get(langs, typeof(StringResources), id, s);
		}

		public static string GetSL(int id, string s)
		{
			return StringManager.GetSL(typeof(StringResources), id, s);
		}

		protected StringResources()
		{
		}
	}

	public class TargetPublisher : ResponderController
	{
		protected MimicProject			mProject;
		private string				mTargetType;

		public MimicProject Project { get { return mProject; } }
		/// <summary>
		/// For a temporary project the current movie's output folder is returned instead of the
		/// project's.
		/// </summary>
		public IUrl OutputFolder
		{
			get
			{
				if (Project.IsTemporaryProject)
				{
					return Project.CurrentMovie.OutputFolder;
				}
				return Project.OutputFolder;
			}
		}
		/// <summary>
		/// With no target type, the project's or movie's current-type folder is used. Otherwise the
		/// target type selects the folder: a subfolder of the movie output for a temporary project,
		/// or of the project output folder.
		/// </summary>
		public IUrl CurrentTypeOutputFolder
		{
			get
			{
				if (Project.IsTemporaryProject)
				{
					if ((mTargetType == null) || (mTargetType.Length == 0))
					{
						return Project.CurrentMovie.CurrentTypeOutputFolder;
					}
					return Project.CurrentMovie.OutputFolder.AddFolder(mTargetType);
				}
				else
				{
					if ((mTargetType == null) || (mTargetType.Length == 0))
					{
						return Project.CurrentTypeOutputFolder;
					}
					return Project.OutputFolder.AddFolder(mTargetType);
				}
			}
		}

		/// <summary>
		/// targetType may be null or empty, in which case CurrentTypeOutputFolder falls back to the
		/// current-type folder.
		/// </summary>
		public TargetPublisher(IResponder owner, MimicProject project, String targetType) : base(owner)
		{
			mProject		= project;
			mTargetType		= targetType;
		}

		public bool Run()
		{
			// Publish (copy) output to destinations...
			XmlNode projectNode;

			projectNode = Project.Root;
			if (Project.IsTemporaryProject)
			{
				projectNode = Project.CurrentMovie.Root;
			}

			XmlNode destinationsNode		= XmlNodeWrapper.AquireChild(projectNode, "Destinations");
			XmlNode destinationNode			= XmlNodeWrapper.AquireChild(destinationsNode, "Destination");
			// Editing a deep clone keeps the project's own node untouched until the dialog returns
			// OK with a real change.
			XmlNode clonedDestinationNode	= destinationNode.CloneNode(true);
			XmlNodeWrapper wrapper			= new XmlNodeWrapper(clonedDestinationNode);
			PropertyBag bag					= (new LazyPropertyBag(wrapper));
			using (PublishingDialog dialog = new PublishingDialog())
			{
				dialog.PropertyBag = bag;
				dialog.Publisher = this;

				DialogResult rc = dialog.Run(Responder as Control);

				if (rc == DialogResult.OK)
				{
					// Dialog values go into the bag first, then ReadBag writes the bag back into
					// the cloned node.
					dialog.SaveAllToPropertyBag(bag);

					wrapper.ReadBag(bag);

					// Identical OuterXml means nothing was edited, so nothing is replaced, flagged
					// or saved.
					if (!clonedDestinationNode.OuterXml.Equals(destinationNode.OuterXml))
					{
						XmlNodeWrapper.ReplaceWith(destinationNode, clonedDestinationNode.OuterXml);

						// With an open editor only Modified is raised; with no editor, the file is
						// saved unless its source is read-only. The movie's editor and file are
						// used the same way for a temporary project.
						if (Project.IsTemporaryProject == false)
						{
							if (Project.CurrentEditor != null)
							{
								Project.CurrentEditor.Modified++;
							}
							else
							{
								if (FileSystem.Shared.IsReadOnly(Project.SourceUrl) == false)
								{
									Project.Save();
								}
							}
						}
						else
						{
							if (Project.CurrentMovieEditor != null)
							{
								Project.CurrentMovieEditor.Modified++;
							}
							else
							{
								if (FileSystem.Shared.IsReadOnly(Project.CurrentMovie.SourceUrl) == false)
								{
									Project.CurrentMovie.Save();
								}
							}
						}
					}
				}
			}
			// Returns true whether the dialog was accepted or cancelled.
			return true;
		}
	}
}
