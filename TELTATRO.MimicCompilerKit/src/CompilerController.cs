/*
 * Handles the build, view and publish menu commands for the open project or single movie.
 * OnCommand matches the command's type and hands it to a handler. In its update pass each handler
 * only sets Enabled from the state of mProject; in its execute pass it first saves dirty editors
 * and aborts if that fails. Movie commands are enabled only for a temporary project and project
 * commands only for a non-temporary one, and the Current commands pick between them with the same
 * test. The work goes through GenerateTargetMovie, ViewTargetMovie and PublishTargetMovie, each
 * wrapping a SingleTargetCompiler in a progress dialog, or through the target-set dialogs in
 * OnFileBuildTargetsCommand.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.MimicCompilerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicPublishingKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.AppKit;

namespace TELTATRO.MimicCompilerKit {
  /// <summary>
  /// Provides top-level menu/toolbar commands that compile a project or
  /// movie.
  /// </summary>
  /// <seealso cref="FileBuildTargetsCommand"/>
  /// <seealso cref="MovieBuildPrimaryTargetCommand"/>
  /// <seealso cref="MovieViewPrimaryTargetCommand"/>
  /// <seealso cref="ProjectBuildPrimaryTargetCommand"/>
  /// <seealso cref="ProjectViewPrimaryTargetCommand"/>
  /// <seealso cref="MovieBuildThisTargetCommand"/>
  /// <seealso cref="MovieViewThisTargetCommand"/>
  /// <seealso cref="ProjectBuildThisTargetCommand"/>
  /// <seealso cref="ProjectViewThisTargetCommand"/>
  public class CompilerController : ResponderController, IResponderController, IDisposable {
    /// <summary>
    /// Owner window passed to every progress and selection dialog. The same editor is also handed
    /// to the base class, whose Editor property is used for saving dirty editors and viewing
    /// output.
    /// </summary>
    private Editor mEditor;
    /// <summary>
    /// Null until the Project setter is called. Every update pass checks it for null before
    /// enabling anything, while the execute passes dereference it directly, so they rely on the
    /// command having been enabled first.
    /// </summary>
    private MimicProject mProject;

    public MimicProject Project {
      get { return mProject; }
      set { mProject = value; }
    }

    /// <summary>
    /// Shares the editor's ExecContext with this controller, besides keeping the editor itself in
    /// mEditor.
    /// </summary>
    public CompilerController(Editor e) : base(e) {
      mEditor = e;
      this.ExecContext = e.ExecContext;
    }

    public void Dispose() {
    }






    #region - CompilerMenuBar -
    
    #region -- Build --

    /// <summary>
    /// Compiles one target of the current movie. When the compiler reports the output as up-to-date
    /// the user is asked whether to regenerate: No returns with nothing built, and Yes sets
    /// Recompile so the compiler rebuilds anyway. A null targetType is what the primary-target
    /// commands pass. No caller here passes checkForRecompile as false. Only MimicCompilerException
    /// is caught and shown; other exceptions leave the method.
    /// </summary>
    private void GenerateTargetMovie(string targetType, bool checkForRecompile = true) {
      try {
        using (SingleTargetCompiler c = SingleTargetCompiler.CreateCompiler(mProject.CurrentMovie, targetType)) {
          if (checkForRecompile) {
            if (c.IsUpToDate()) {
              UA.Format("The output movie seems to be up-to-date.\nDo you want to regenerate it?");
              bool doProceed = UA.ConfirmYesNo();
              if (!doProceed) {
                return;
              }
              else {
                c.Recompile = true;
              }
            }
          }
          // The inner using closes first, so the dialog is disposed before the compiler.
          using (var dlg = new CompileProgressDialog()) {
            // For output type "flash" the cancel button is switched off, so that build cannot be
            // cancelled from the dialog.
            if (c.OutputType == "flash") {
              dlg.EnableCancelButton(false);
            }
            dlg.Compiler = c;
            dlg.Run(mEditor);
          }
        }
      }
      catch (MimicCompilerException x) {
        UA.ConfirmOK(x.Message);
      }
    }


    /// <summary>
    /// Shows the output of one target, building it first if needed. moviefile defaults to the
    /// current movie, while project commands pass mProject itself. If the output is stale and the
    /// user agrees, the progress dialog compiles it and may already show the result, which
    /// HasViewedTarget reports. If the user declines, the existing and possibly stale output is
    /// still shown.
    /// </summary>
    private void ViewTargetMovie(string targetType, MimicFile moviefile = null) {
      try {
        moviefile = moviefile == null ? mProject.CurrentMovie : moviefile;
        using (SingleTargetCompiler c = SingleTargetCompiler.CreateCompiler(moviefile, targetType)) {
          bool done = false;
          if (!c.IsUpToDate()) {
            UA.Format("The output is not up-to-date.\n\nDo you want to generate the output?");
            bool doProceed = UA.ConfirmYesNo();
            if (doProceed) {
              using (var dlg = new CompileProgressDialog()) {
                dlg.Compiler = c;
                dlg.Run(mEditor);
                done = dlg.HasViewedTarget;
              }
            }
          }
          // Opens the final output only when the dialog did not already show it, and only if that
          // file exists; otherwise nothing is shown and no message appears.
          if (!done) {
            if (c.FinalUrlForLink.DoesFileExist()) {
              c.ViewFinalTarget(Editor, UA);
            }
          }
        }
      }
      catch (MimicCompilerException x) {
        UA.ConfirmOK(x.Message);
      }
    }


    /// <summary>
    /// Makes sure output exists and is current, then publishes it with TargetPublisher.
    /// checkCurrentMovie picks whether existing output is looked up on the current movie (movie
    /// commands) or on the project (project commands, which pass false).
    /// </summary>
    private void PublishTargetMovie(string targetType, bool checkCurrentMovie = true, MimicFile moviefile = null) {
      // Cleared when the user has already agreed to generate missing output, so the second prompt
      // is skipped and compilation is forced.
      bool is_regen_before_pub_option_shown = true;
      bool is_output_OK = false;

      if (checkCurrentMovie) {
        is_output_OK = (mProject.CurrentMovie.GetCurrentOutputFile(targetType) != null);
      }
      else {
        is_output_OK = (mProject.GetCurrentOutputFile(targetType) != null);
      }

      if (is_output_OK == false) {
        UA.Format("There is no output to publish.\n\nDo you want to generate the output?");
        bool doProceed = UA.ConfirmYesNo();
        if (!doProceed) {
          return;
        }
        else {
          is_regen_before_pub_option_shown = false;
        }
      }
      try {
        moviefile = moviefile == null ? mProject.CurrentMovie : moviefile;
        using (SingleTargetCompiler c = SingleTargetCompiler.CreateCompiler(moviefile, targetType)) {
          // Worked cases: output exists and is current, so nothing is compiled; output exists but
          // is stale, so the user is asked and may skip regeneration and publish the old output;
          // no output and the user said yes, so the flag is false and it compiles without asking
          // again.
          if (!c.IsUpToDate() || !is_regen_before_pub_option_shown) {
            bool is_proceed_confirmed = true;
            if (is_regen_before_pub_option_shown) {
              UA.Format("The output is not up-to-date.\n\nDo you want to regenerate the output before publishing?");
              is_proceed_confirmed = UA.ConfirmYesNo();
            }
            if (is_proceed_confirmed) {
              using (var dlg = new CompileProgressDialog()) {
                dlg.Compiler = c;
                // PromptToView is off because the result is published next rather than viewed.
                dlg.PromptToView = false;
                DialogResult r = dlg.Run(mEditor);
                // Cancelling the compile stops here, so nothing is published.
                if (r == DialogResult.Cancel)
                  return;
              }
            }
          }
        }
        // Runs after the compiler has been disposed, and is given mProject rather than moviefile.
        TargetPublisher tp = new TargetPublisher(mEditor, mProject, targetType);
        tp.Run();
      }
      catch (MimicCompilerException x) {
        UA.ConfirmOK(x.Message);
      }
    }





    /// <summary>
    /// Update pass: enabled only for a temporary project with a current movie. Execute pass: if
    /// saving dirty editors is refused the command is marked aborted, otherwise the primary target
    /// is built. Every handler returns true, because the command counts as handled even when
    /// aborted.
    /// </summary>
    public bool OnMovieBuildPrimaryTargetCommand(CommandContext cc) {
      if (cc.InUpdate) {
        cc.Enabled = (mProject != null && mProject.IsTemporaryProject
          && mProject.CurrentMovie != null);
        return true;
      }
      else {
        if (!this.Editor.RootEditor.SaveDirtyContainedEditors()) {
          cc.Aborted = true;
          return true;
        };
        GenerateTargetMovie(null);
      }
      return true;
    }

    public bool OnMovieViewPrimaryTargetCommand(CommandContext cc) {
      if (cc.InUpdate) {
        cc.Enabled = (mProject != null && mProject.IsTemporaryProject
          && mProject.CurrentMovie != null);
        return true;
      }
      else {
        if (!this.Editor.RootEditor.SaveDirtyContainedEditors()) {
          cc.Aborted = true;
          return true;
        };
        ViewTargetMovie(null);
      }
      return true;
    }

    protected bool OnMoviePublishPrimaryTargetCommand(CommandContext cc)    {
      if (cc.InUpdate) {
        cc.Enabled = (mProject != null && mProject.IsTemporaryProject
          && mProject.CurrentMovie != null);
        return true;
      }
      else {
        if (!this.Editor.RootEditor.SaveDirtyContainedEditors()) {
          cc.Aborted = true;
          return true;
        };
        PublishTargetMovie(null);
      }
      return true;
    }

    /// <summary>
    /// The ThisTarget variants also need cc.Argument, the target type. It is read with as string,
    /// so a non-string argument arrives as null, the same value the primary command passes.
    /// </summary>
    protected bool OnMovieBuildThisTargetCommand(CommandContext cc) {
      if (cc.InUpdate) {
        cc.Enabled = (mProject != null && mProject.IsTemporaryProject
          && mProject.CurrentMovie != null && cc.Argument != null);
        return true;
      }
      else {
        if (!this.Editor.RootEditor.SaveDirtyContainedEditors()) {
          cc.Aborted = true;
          return true;
        };
        GenerateTargetMovie(cc.Argument as string);
      }
      return true;
    }

    protected bool OnMoviePublishThisTargetCommand(CommandContext cc) {
      if (cc.InUpdate) {
        cc.Enabled = (mProject != null && mProject.IsTemporaryProject
          && mProject.CurrentMovie != null && cc.Argument != null);
        return true;
      }
      else {
        if (!this.Editor.RootEditor.SaveDirtyContainedEditors()) {
          cc.Aborted = true;
          return true;
        }
        PublishTargetMovie(cc.Argument as string);
      }
      return true;
    }

    protected bool OnMovieViewThisTargetCommand(CommandContext cc) {
      if (cc.InUpdate) {
        cc.Enabled = (mProject != null && mProject.IsTemporaryProject
          && mProject.CurrentMovie != null && cc.Argument != null);
        return true;
      }
      else {
        if (!this.Editor.RootEditor.SaveDirtyContainedEditors()) {
          cc.Aborted = true;
          return true;
        };
        ViewTargetMovie(cc.Argument as string);
      }
      return true;
    }



    /// <summary>
    /// Project-level build of the target named by cc.Argument. A project with no movies is reported
    /// through UA and the command is aborted before any compiler is created.
    /// </summary>
    protected bool OnProjectBuildThisTargetCommand(CommandContext cc) {
      if (cc.InUpdate) {
        cc.Enabled = (mProject != null && !mProject.IsTemporaryProject
          && cc.Argument != null);
        return true;
      }
      else {
        if (!this.Editor.RootEditor.SaveDirtyContainedEditors()) {
          cc.Aborted = true;
          return true;
        };

        if (mProject.Movies.Count == 0) {
          UA.Format("Project has no movies");
          UA.ReportException();
          cc.Aborted = true;
          return true;
        }

        try {

          // The two stacked using statements dispose the dialog first, then the compiler. The
          // build runs with no up-to-date check, unlike the movie build.
          using (SingleTargetCompiler c = SingleTargetCompiler.CreateCompiler(mProject, cc.Argument as string))
          using (var dlg = new CompileProgressDialog()) {
            dlg.Compiler = c;
            dlg.Run(mEditor);
          }
        }
        catch (MimicCompilerException x) {
          UA.ConfirmOK(x.Message);
        }
      }
      return true;
    }

    public bool OnProjectBuildPrimaryTargetCommand(CommandContext cc) {
      if (cc.InUpdate) {
        cc.Enabled = (mProject != null && !mProject.IsTemporaryProject);
        return true;
      }
      else {
        if (!this.Editor.RootEditor.SaveDirtyContainedEditors()) {
          cc.Aborted = true;
          return true;
        };

        if (mProject.Movies.Count == 0) {
          UA.Format("Project has no movies");
          UA.ReportException();
          cc.Aborted = true;
          return true;
        }

        try {

          // With no target type, CreateCompiler is called with the project alone.
          using (SingleTargetCompiler c = SingleTargetCompiler.CreateCompiler(mProject))
          using (var dlg = new CompileProgressDialog()) {
            dlg.Compiler = c;
            dlg.Run(mEditor);
          }
        }
        catch (MimicCompilerException x) {
          UA.ConfirmOK(x.Message);
        }
      }
      return true;
    }

    public bool OnProjectViewPrimaryTargetCommand(CommandContext cc) {
      if (cc.InUpdate) {
        cc.Enabled = (mProject != null && !mProject.IsTemporaryProject);
        return true;
      }
      else {
        if (!this.Editor.RootEditor.SaveDirtyContainedEditors()) {
          cc.Aborted = true;
          return true;
        };
        // The project itself is passed as the file whose output is viewed, in place of the current
        // movie.
        ViewTargetMovie(null, mProject);
      }
      return true;
    }

    protected bool OnProjectViewThisTargetCommand(CommandContext cc) {
      if (cc.InUpdate) {
        cc.Enabled = (mProject != null && !mProject.IsTemporaryProject
          && cc.Argument != null);
        return true;
      }
      else {
        if (!this.Editor.RootEditor.SaveDirtyContainedEditors()) {
          cc.Aborted = true;
          return true;
        };
        ViewTargetMovie(cc.Argument as string, mProject);
      }
      return true;
    }


    protected bool OnProjectPublishPrimaryTargetCommand(CommandContext cc) {
      if (cc.InUpdate) {
        cc.Enabled = (mProject != null && !mProject.IsTemporaryProject);
        return true;
      }
      else {
        if (!this.Editor.RootEditor.SaveDirtyContainedEditors()) {
          cc.Aborted = true;
          return true;
        };
        // Passing false makes PublishTargetMovie look up existing output on the project rather
        // than on its current movie.
        PublishTargetMovie(null, false, mProject);
      }
      return true;
    }

    protected bool OnProjectPublishThisTargetCommand(CommandContext cc) {
      if (cc.InUpdate) {
        cc.Enabled = (mProject != null && !mProject.IsTemporaryProject
          && cc.Argument != null);
        return true;
      }
      else {
        if (!this.Editor.RootEditor.SaveDirtyContainedEditors()) {
          cc.Aborted = true;
          return true;
        };
        PublishTargetMovie(cc.Argument as string, false, mProject);
      }
      return true;
    }


    /// <summary>
    /// Lets the user pick target sets and compiles them together. Enabled when a project with at
    /// least one movie is open. The two branches differ only in where the target-set XML comes
    /// from: the current movie's TargetSetFile for a temporary project, the project's own
    /// otherwise.
    /// </summary>
    public bool OnFileBuildTargetsCommand(CommandContext cc) {
      if (cc.InUpdate) {
        cc.Enabled = (mProject != null && mProject.Movies.Count > 0);
        return true;
      }
      else {
        // See how the compilation is to be set up..
        if (mProject.IsTemporaryProject) {
          if (!this.Editor.RootEditor.SaveDirtyContainedEditors()) {
            cc.Aborted = true;
            return true;
          }

          XmlNode targetSetNode = mProject.CurrentMovie.TargetSetFile.Root;
          StringList targetSetsToCompile = null;
          DialogResult r = DialogResult.Cancel;


          using (CompileTargetsDialog d = new CompileTargetsDialog(targetSetNode)){
            r = d.Run(mEditor);
            // TargetsToCompile is read before the dialog is disposed, even after a cancel; in that
            // case the value goes unused.
            targetSetsToCompile = d.TargetsToCompile;
          }
          if (r == DialogResult.Cancel) {
            cc.Aborted = true;
            return true;
          }

          // In both branches TargetSetCompiler gets the whole project together with the chosen set
          // names.
          using (var dlg = new TargetSetCompileProgressDialog()) {
            dlg.Compiler = new TargetSetCompiler(mProject, targetSetsToCompile);
            dlg.Run(mEditor);
          }

        }
        else {
          if (!this.Editor.RootEditor.SaveDirtyContainedEditors()) {
            cc.Aborted = true;
            return true;
          }
          XmlNode targetSetNode = mProject.TargetSetFile.Root;
          StringList targetSetsToCompile;
          DialogResult r;

          using (CompileTargetsDialog d = new CompileTargetsDialog(targetSetNode)){
            r = d.Run(mEditor);
            targetSetsToCompile = d.TargetsToCompile;
          }
          if (r == DialogResult.Cancel) {
            cc.Aborted = true;
            return true;
          }

          using (var dlg = new TargetSetCompileProgressDialog()) {
            dlg.Compiler = new TargetSetCompiler(mProject, targetSetsToCompile);
            dlg.Run(mEditor);
          }

        }

      }
      return true;
    }

    /// <summary>
    /// Picks the movie handler for a temporary project and the project handler otherwise, the same
    /// way in both passes. A null mProject goes to the project handler, whose update pass then
    /// disables the command.
    /// </summary>
    public bool OnCurrentBuildPrimaryTargetCommand(CommandContext cc) {
      if (cc.InUpdate) {
        if (mProject != null && mProject.IsTemporaryProject) {
          return OnMovieBuildPrimaryTargetCommand(cc);
        }
        else {
          return OnProjectBuildPrimaryTargetCommand(cc);
        }
      }
      else {
        if (mProject != null && mProject.IsTemporaryProject) {
          return OnMovieBuildPrimaryTargetCommand(cc);
        }
        else {
          return OnProjectBuildPrimaryTargetCommand(cc);
        }
      }
    }

    /// <summary>
    /// Same choice as OnCurrentBuildPrimaryTargetCommand, for viewing instead of building.
    /// </summary>
    public bool OnCurrentViewPrimaryTargetCommand(CommandContext cc) {
      if (cc.InUpdate) {
        if (mProject != null && mProject.IsTemporaryProject) {
          return OnMovieViewPrimaryTargetCommand(cc);
        }
        else {
          return OnProjectViewPrimaryTargetCommand(cc);
        }
      }
      else {
        if (mProject != null && mProject.IsTemporaryProject) {
          return OnMovieViewPrimaryTargetCommand(cc);
        }
        else {
          return OnProjectViewPrimaryTargetCommand(cc);
        }
      }
    }

    #endregion




    #endregion






    #region - Responder implementation -

    /// <summary>
    /// Dispatches by the runtime type of cc.Command, testing the types in order and taking the
    /// first match. A command not listed returns false, signalling it was not handled; listed
    /// commands return their handler's result, which is always true.
    /// </summary>
    public bool OnCommand(CommandContext cc) {

      if (cc.Command is FileBuildTargetsCommand) {
        return OnFileBuildTargetsCommand(cc);
      }
      else if (cc.Command is CurrentBuildPrimaryTargetCommand) {
        return OnCurrentBuildPrimaryTargetCommand(cc);
      }
      else if (cc.Command is CurrentViewPrimaryTargetCommand) {
        return OnCurrentViewPrimaryTargetCommand(cc);
      }

      else if (cc.Command is ProjectBuildPrimaryTargetCommand) {
        return OnProjectBuildPrimaryTargetCommand(cc);
      }
      else if (cc.Command is ProjectViewPrimaryTargetCommand) {
        return OnProjectViewPrimaryTargetCommand(cc);

      }
      else if (cc.Command is ProjectPublishPrimaryTargetCommand) {
        return OnProjectPublishPrimaryTargetCommand(cc);
      }

      else if (cc.Command is MovieBuildPrimaryTargetCommand) {
        return OnMovieBuildPrimaryTargetCommand(cc);
      }
      else if (cc.Command is MovieViewPrimaryTargetCommand) {
        return OnMovieViewPrimaryTargetCommand(cc);

      }
      else if (cc.Command is MoviePublishPrimaryTargetCommand) {
        return OnMoviePublishPrimaryTargetCommand(cc);
      }

      else if (cc.Command is MovieBuildThisTargetCommand) {
        return OnMovieBuildThisTargetCommand(cc);
      }
      else if (cc.Command is MoviePublishThisTargetCommand) {
        return OnMoviePublishThisTargetCommand(cc);
      }
      else if (cc.Command is MovieViewThisTargetCommand) {
        return OnMovieViewThisTargetCommand(cc);
      }
      else if (cc.Command is ProjectBuildThisTargetCommand) {
        return OnProjectBuildThisTargetCommand(cc);
      }
      else if (cc.Command is ProjectViewThisTargetCommand) {
        return OnProjectViewThisTargetCommand(cc);

      }
      else if (cc.Command is ProjectPublishThisTargetCommand) {
        return OnProjectPublishThisTargetCommand(cc);

      }

      else {
        return false;
      }
    }

    #endregion
  }
}
