/*
 * Compiles each titled target of a target set in turn. Titles come from the movie's target set
 * file when the project is temporary, otherwise from the project's. Each target's XML node is
 * merged into a copy of the movie or project document. That copy is loaded into a fresh object and
 * compiled by a SingleTargetCompiler into the target's Folder, or into Targets/title. Per-target
 * compile failures are logged as warnings and the loop continues, while an unknown title or an
 * abort ends it. TryCompile wraps Compile and records any exception on ExecContext.
 */
using System;
using System.Linq;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicCompilerKit
{
	public class TargetSetCompiler : Controller, ICompiler
	{

		#region === variables ====

		readonly MimicProject mProject;
		StringList mTargetSet;
		int mTargetsCompiled;

		#endregion

		#region === properties ===

		/// <summary>
		/// A temporary project switches every lookup to the current movie's target set file and
		/// output folder.
		/// </summary>
		bool CompileMovie { get { return (Project.IsTemporaryProject); } }
		public IUrl OutputTypeFolder
		{
			get
			{
				if (CompileMovie)
					return Movie.OutputFolder.AddFolder("Targets");
				else
					return Project.OutputFolder.AddFolder("Targets");
			}
		}
		MimicMovieFile Movie { get { return Project.CurrentMovie; } }
		MimicProject Project { get { return mProject; } }
		public IUrl ReportsFolder { get { return Project.ReportsFolder; } }
		/// <summary>
		/// Built lazily from the Title attribute of each target node, with AddUnique dropping
		/// duplicates. A list passed in or assigned skips the XML, and assigning null forces a
		/// rebuild on the next read.
		/// </summary>
		public StringList TargetSet
		{
			get
			{
				if (mTargetSet == null)
				{
					XmlNodeList targets = TargetSetXmlNode.ChildNodes;
					mTargetSet = new StringList(targets.Count);

					foreach (XmlNode node in targets)
						mTargetSet.AddUnique(node.GetAttributeString("Title"));
				}
				return mTargetSet;
			}
			set { mTargetSet = value; }
		}
		XmlNode TargetSetXmlNode
		{
			get
			{
				if (!CompileMovie)
					return Project.TargetSetFile.Root;

				return Movie.TargetSetFile.Root;
			}
		}
		int TargetsCompiled
		{
			get { return mTargetsCompiled; }
			set { mTargetsCompiled = value; }
		}

		#endregion

		#region === constructors ===

		public TargetSetCompiler(MimicProject proj)
			: this(proj, null)
		{
		}

		public TargetSetCompiler(MimicProject proj, StringList targetSet)
		{
			mProject = proj;
			mTargetSet = targetSet;
		}

		#endregion

		#region === methods ===

		public void Compile()
		{
			TargetsCompiled = 0;

			var start = DateTime.Now;

			foreach (string title in TargetSet)
			{
				ExecContext.SetStatusOverall("Compiling \"{0}\"...", title);
				// Each target gets two progress steps and this reports the odd one, so with 3
				// targets the second (TargetsCompiled 1) shows 3 of 6.
				ExecContext.SetProgressOverall((TargetsCompiled * 2) + 1, TargetSet.Count * 2);

				// A title supplied by the caller may have no matching node, and the exception
				// stops all remaining targets.
				XmlNode node = TargetSetXmlNode.LookupChildWithAttribute("Target", "Title", title);
				if (node == null)
					throw new Exception(string.Format("Target \"{0}\" not found", title));

				IUrl outPath = null;

				// A Folder attribute overrides the default Targets/title location.
				string folder = node.GetAttributeString("Folder");
				if (!string.IsNullOrEmpty(folder))
					outPath = new Url(folder);

				if (outPath == null)
					outPath = OutputTypeFolder.AddFolder(title);

				if (CompileMovie)
				{
					// started with a movie, add target options to an node copy of the movie
					var xDoc = new XmlDocument();
					xDoc.InnerXml = Movie.Root.OuterXml;

					// Merging into a copy leaves the loaded movie unchanged while the compiled one
					// carries the target options.
					node.Merge(xDoc.FirstChild);

					using (var file = new MimicMovieFile(MimicProject.SharedTemporaryProject))
					{
						file.SourceUrl = Movie.SourceUrl;
						file.LoadDocument(xDoc);

						// The shared temporary project's current movie is swapped to the merged
						// copy for the compile and put back afterwards.
						MimicMovieFile oldMovie = MimicProject.SharedTemporaryProject.CurrentMovie;
						MimicProject.SharedTemporaryProject.CurrentMovie = file;

						try
						{
							using (SingleTargetCompiler compiler = SingleTargetCompiler.CreateCompiler(file))
							{
								compiler.OutputTypeFolder = outPath;
								compiler.ExecContext = ExecContext;
								// A failed target is only logged, so later targets still compile.
								if (!compiler.TryCompile()) ExecContext.Log("Warnings", new LogEntry("Mimic Compiler", compiler.LastExceptionString));
							}
						}
						catch (MimicCompilerException e)
						{
							ExecContext.Log("Warnings", e.LogEntry);
						}

						MimicProject.SharedTemporaryProject.CurrentMovie = oldMovie;
					}
				}
				else
				{
					// started with a project, add target options to an node copy of the project
					var xDoc = new XmlDocument();
					xDoc.InnerXml = Project.Root.OuterXml;

					node.Merge(xDoc.FirstChild);

					using (MimicProject project = new MimicProject())
					{
						project.SourceUrl = Project.SourceUrl;
						project.LoadDocument(xDoc);

						using (SingleTargetCompiler compiler = SingleTargetCompiler.CreateCompiler(project))
						{
							compiler.OutputTypeFolder = outPath;
							compiler.ExecContext = ExecContext;
							if (!compiler.TryCompile()) ExecContext.Log("Warnings", new LogEntry("Mimic Compiler", compiler.LastExceptionString));
						}
					}
				}

				// Aborting is checked after each target finishes, and the count rises only for
				// targets that got past this check.
				ExecContext.ThrowOnAborted();
				TargetsCompiled++;
			}

			var end = DateTime.Now;
			var duration = end - start;

			ExecContext.SetStatusOverall("Done. All outputs compiled in {0} seconds", duration.TotalSeconds);
			// Progress is reset once every target is done.
			ExecContext.SetProgressOverall(0, 1);
		}


		public bool TryCompile()
		{
			// Cleared first so a success never leaves an earlier exception behind.
			ExecContext.LastException = null;

			try
			{
				Compile();
				return true;
			}
			catch (Exception e)
			{
				ExecContext.LastException = e;
			}

			return false;
		}

		#endregion

	}

}
