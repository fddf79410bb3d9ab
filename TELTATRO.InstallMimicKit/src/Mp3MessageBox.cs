using System.Drawing;
using System.Windows.Forms;

namespace TELTATRO.InstallMimicKit {
  /// <exclude/>
  /// <summary>
  /// Tells the user at install time that no MP3 codec is installed; the installer opens the codec's
  /// download page once it is closed.
  /// </summary>
  public class Mp3MessageBox : Form {

    /// <exclude/>
    public Mp3MessageBox() {
      Text = "Mimic Installer";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      StartPosition = FormStartPosition.CenterScreen;
      ClientSize = new Size( 420 , 127 );

      Label message = new Label();
      message.Text = "Mimic needs an MP3 codec to save sound as MP3, and none is installed.\n\n"
        + "When you close this message, the codec's download page opens in your web browser.";
      message.SetBounds( 12 , 12 , 396 , 72 );

      Button ok = new Button();
      ok.Text = "OK";
      ok.DialogResult = DialogResult.OK;
      ok.SetBounds( 333 , 92 , 75 , 23 );

      Controls.Add( message );
      Controls.Add( ok );
      AcceptButton = ok;
      CancelButton = ok;
    }
  }
}
