/*
 * An installer class, marked for the installer framework by RunInstaller(true), that gives its
 * CustomInstaller base fixed registry roots, a title and an executable name, and acts only on
 * commit and uninstall. On commit it may warn about a missing MP3 codec and open a codec download
 * page in the browser, then registers the product's file extensions through
 * MimicFileExtensions.Install. On uninstall it releases the license activation for major version
 * 7. Install and rollback do nothing.
 */
using System;
using System.ComponentModel;
using System.Collections;

using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.SoundKit;
using TELTATRO.CustomInstallerKit;
using TELTATRO.LicensingKit;

namespace TELTATRO.InstallMimicKit {
  /// <available>1.0</available>	
  ///<exclude/>
  [RunInstaller(true)]
  public class MimicCustomInstaller : CustomInstaller {

    /// <exclude/>
    public override string ProductRegistryRoot {
      get {
        return "Mimic";
      }//end 'ProductRegistryRoot' get routine
    }//end 'ProductRegistryRoot' property
    /// <exclude/>
    public override string RegistryRoot {
      get {
        return "MimicInstaller";
      }//end 'RegistryRoot' get routine
    }//end 'RegistryRoot' property
    /// <exclude/>
    public override string Title {
      get {
        return "Mimic Installer";
      }//end 'Title' get routine
    }//end 'Title' property
    /// <exclude/>
    public override string ApplicationExecutable {
      get {
        return "Mimic.exe";
      }//end 'ApplicationExecutable' get routine
    }//end 'ApplicationExecutable' property
    /// <available>1.0</available>	
    ///<exclude/>
    ///<summary>
    /// Initializes a new instance.
    ///</summary>
    public MimicCustomInstaller() {
      Verbose = false;
      return;
    }//end constructor

    /// <available>1.0</available>	
    ///<exclude/>
    protected override void DoCommit( IDictionary savedState ) {
      RunInstallScript();
    }

    /// <available>1.0</available>	
    ///<exclude/>
    protected override void DoInstall( IDictionary savedState ) {
    }

    /// <available>1.0</available>	
    ///<exclude/>
    protected override void DoRollback( IDictionary savedState ) {
    }

    /// <available>1.0</available>	
    ///<exclude/>
    protected override void DoUninstall( IDictionary savedState ) {
      RunUninstallScript(); 
    }//end method

    /// <exclude/>
    protected void RunInstallScript() {

      // This is only a warning. The modal dialog must be closed before the download page opens,
      // and extension registration runs whether or not the codec is present.
      if( WaveFile.Mp3CodecMissing == true ) {
        using( Mp3MessageBox form = new Mp3MessageBox() ) {
          form.ShowDialog();
        }

        System.Diagnostics.Process.Start( "http://www.vendor.example/downloads/mimiccodec.aspx" );
      }

      LogLine( "Registering file extensions..." );
      MimicFileExtensions.Install();
    }

    /// <exclude/>
    protected void RunUninstallScript() {
      DeactivateProduct();
      return;
    }

    private void DeactivateProduct() {
      LogLine( "Deactivating product" );

      // This one number sets ProgramVersion ("V7"), the versioned title and KeyVersion ("7"), so
      // all three change together.
      int productVersionMajor = 7;
      Branding.Name = Brand.Mimic;
      string version = "V" + productVersionMajor.ToString();

      GlobalVariables.ProgramVersion = version;

      // ProgramTitle is shared global state. It holds the versioned title only while the license
      // controller is built and released, and the finally block puts it back even when release
      // throws.
      string originalProgramTitle = GlobalVariables.ProgramTitle;
      try {
        GlobalVariables.ProgramTitle = string.Format( "MadCap Mimic V{0}" , productVersionMajor );
        LicenseController licenseController = new LicenseController( GlobalVariables.ProgramTitle , true );
        licenseController.KeyVersion = productVersionMajor.ToString();
        licenseController.ReleaseActivation();
      } catch( Exception ex ) {
        // Errors are logged and not rethrown, so uninstall goes on even if deactivation fails.
        LogLine( ex.ToString() );
      } finally {
        GlobalVariables.ProgramTitle = originalProgramTitle;
      }
    }
  }//end class
}
