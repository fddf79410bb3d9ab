/*
 * Shows the wizard's first page: four large image buttons in a row and a rounded panel below them
 * listing recent files. The constructor builds the panel and fills it from the given URL list. The
 * Load handler flattens the buttons and spaces them evenly across the page width. OnLayout then
 * stretches the panel under them to fill the rest of the page. Clicking a button runs its command
 * while the wizard is hidden. The wizard closes if the command was handled, and otherwise shows
 * again. Clicking a recent-file cell closes the wizard.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.AppKit.ExtendedControls;
using System.Collections.Generic;
using TELTATRO.StartPageKit;

namespace TELTATRO.MimicGettingStartedKit
{
	//##########################################################################
	public class GettingStartedInitialDialogPage: Dialog
	//##########################################################################
	{
		//========================================================================
		#region VS GENERATED

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// The four button fields are placed left to right in the order of _ButtonList, not by
		/// their designer locations.
		/// </summary>
		private System.Windows.Forms.Button _NewMovieButton;
		private System.Windows.Forms.Button _RecordNewButton;
		private System.Windows.Forms.Button _OpenButton;
		private System.Windows.Forms.Button _TutorialButton;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._NewMovieButton = new System.Windows.Forms.Button();
			this._RecordNewButton = new System.Windows.Forms.Button();
			this._OpenButton = new System.Windows.Forms.Button();
			this._TutorialButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _NewMovieButton
			// 
			this._NewMovieButton.BackColor = System.Drawing.SystemColors.Control;
			this._NewMovieButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this._NewMovieButton.Image = global::TELTATRO.MimicGettingStartedKit.Properties.Resources.fromCollectionIcon;
			this._NewMovieButton.Location = new System.Drawing.Point(137, 10);
			this._NewMovieButton.Margin = new System.Windows.Forms.Padding(0);
			this._NewMovieButton.Name = "_NewMovieButton";
			this._NewMovieButton.Size = new System.Drawing.Size(130, 130);
			this._NewMovieButton.TabIndex = 0;
			this._NewMovieButton.UseVisualStyleBackColor = false;
			// 
			// _RecordNewButton
			// 
			this._RecordNewButton.BackColor = System.Drawing.SystemColors.Control;
			this._RecordNewButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this._RecordNewButton.Image = global::TELTATRO.MimicGettingStartedKit.Properties.Resources.recordNewIcon;
			this._RecordNewButton.Location = new System.Drawing.Point(4, 10);
			this._RecordNewButton.Name = "_RecordNewButton";
			this._RecordNewButton.Size = new System.Drawing.Size(130, 130);
			this._RecordNewButton.TabIndex = 1;
			this._RecordNewButton.UseVisualStyleBackColor = false;
			// 
			// _OpenButton
			// 
			this._OpenButton.BackColor = System.Drawing.SystemColors.Control;
			this._OpenButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this._OpenButton.Image = global::TELTATRO.MimicGettingStartedKit.Properties.Resources.openIcon;
			this._OpenButton.Location = new System.Drawing.Point(270, 10);
			this._OpenButton.Name = "_OpenButton";
			this._OpenButton.Size = new System.Drawing.Size(130, 130);
			this._OpenButton.TabIndex = 2;
			this._OpenButton.UseVisualStyleBackColor = false;
			// 
			// _TutorialButton
			// 
			this._TutorialButton.BackColor = System.Drawing.SystemColors.Control;
			this._TutorialButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this._TutorialButton.Image = global::TELTATRO.MimicGettingStartedKit.Properties.Resources.tutorialsIcon;
			this._TutorialButton.Location = new System.Drawing.Point(400, 10);
			this._TutorialButton.Name = "_TutorialButton";
			this._TutorialButton.Size = new System.Drawing.Size(130, 130);
			this._TutorialButton.TabIndex = 3;
			this._TutorialButton.UseVisualStyleBackColor = false;
			// 
			// GettingStartedInitialDialogPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(572, 258);
			this.Controls.Add(this._TutorialButton);
			this.Controls.Add(this._OpenButton);
			this.Controls.Add(this._RecordNewButton);
			this.Controls.Add(this._NewMovieButton);
			this.MinimumSize = new System.Drawing.Size(588, 296);
			this.Name = "GettingStartedInitialDialogPage";
			this.Text = "GettingStartedDialogPage";
			this.Load += new System.EventHandler(this.GettingStartedDialogPageLoad);
			this.ResumeLayout(false);

		}
		#endregion

		#region Variables and Margins

        /// <summary>
        /// Rounded panel built in code rather than by the designer, holding one cell per recent
        /// file.
        /// </summary>
        private RoundCornerCellControl _RecentList;

        /// <summary>
        /// The order of this list sets the left-to-right order of the buttons in
        /// GettingStartedDialogPageLoad; it must hold at least two buttons, because the spacing
        /// divides by Count - 1.
        /// </summary>
        List<Button> _ButtonList = new List<Button>();

        /// <summary>
        /// The page margins, in pixels, used by both the button row and the recent-list layout.
        /// </summary>
        private int _BottomMargin = 10;
        private int _LeftMargin   = 10;
        private int _RightMargin  = 10;
        private int _TopMargin    = 10;
        private int _InnerMargin  = 10;

        /// <summary>
        /// Minimum size of the recent panel; OnLayout also uses the width plus _InnerMargin as the
        /// lowest panel width.
        /// </summary>
        private int _MinPodHeight   = 135;
        private int _MinPodWidth    = 220;
        
        /// <summary>
        /// Initial maximum size of the panel; OnLayout replaces it on each pass.
        /// </summary>
        private int _MaxPodHeight   = 2048;
        private int _MaxPodWidth    = 2048;

        /// <summary>
        /// Matches the 130x130 buttons the designer creates; layout uses it for button spacing and
        /// for the panel's top edge.
        /// </summary>
        private int _ButtonSideLength = 130;

        /// <summary>
        /// Alpha 0 makes this a fully transparent white, so the flat buttons show no visible
        /// border.
        /// </summary>
        private Color _ButtonColor  = Color.FromArgb(000, 255, 255, 255);
        private Color _BorderColor  = Color.FromArgb(255, 149, 149, 149);

		#endregion Variables and Margins

		#endregion VS GENERATED
		//========================================================================

		//------------------------------------------------------------------------
		public GettingStartedInitialDialogPage( UrlList urls )
		//------------------------------------------------------------------------
        
		{
			// Required for Windows Form Designer support
			InitializeComponent();

            // The panel is created before LoadRecentList, which fills its Cells.
            _RecentList = new RoundCornerCellControl();
			_RecentList.MinimumSize = new System.Drawing.Size( _MinPodWidth, _MinPodHeight );
			_RecentList.MaximumSize = new System.Drawing.Size( _MaxPodWidth, _MaxPodHeight );
			_RecentList.Text = "Recent Files";
			Controls.Add( _RecentList );

            LoadRecentList(urls);

            // The order added here is the display order: record, new movie, open, tutorial.
            _ButtonList.Add(_RecordNewButton);
            _ButtonList.Add(_NewMovieButton);
            _ButtonList.Add(_OpenButton);
            _ButtonList.Add(_TutorialButton);

		}

        /// <summary>
        /// Runs on Load, after the constructor, and overrides the designer locations of the
        /// buttons.
        /// </summary>
        private void GettingStartedDialogPageLoad(object sender, EventArgs e)
        {

            foreach ( Button b in _ButtonList )
            {
                // Buttons are taken out of the tab order.
                b.TabStop = false;

                // Make it flat for the initial effect.
                b.FlatStyle = FlatStyle.Flat;
                // A zero border width plus the transparent border color gives the flat, borderless
                // look.
                b.FlatAppearance.BorderSize = 0;
                b.FlatAppearance.BorderColor = _ButtonColor;

            }

            // Determine the centered locations of those buttons...

            int     buttonStartX = _LeftMargin + DisplayRectangle.X;

            // The usable row width is the client width minus 30 px of margins (left, right and
            // inner).
            int     pageWidth    = ClientRectangle.Width - (_LeftMargin + _RightMargin + _InnerMargin);

            // The gap between buttons is the leftover width divided among Count - 1 gaps, with
            // integer division. At a client width of 572: pageWidth is 542, the buttons take 4 ×
            // 130 = 520, and the gap is 22 / 3 = 7.
            int buttonOffset = (pageWidth - (_ButtonList.Count * _ButtonSideLength)) / (_ButtonList.Count - 1);

            Point newLocation = new Point( _LeftMargin, _TopMargin );

            for (int i = 0; i < _ButtonList.Count; i++)
            {
                // With DisplayRectangle.X of 0 and the 7 px gap, X comes out as 10, 147, 284 and
                // 421; Y stays at _TopMargin.
                newLocation.X = buttonStartX + ( _ButtonSideLength * i ) + ( buttonOffset * i );
                _ButtonList[i].Location = newLocation;
            }


        }

        //------------------------------------------------------------------------
		protected override void OnDialogActivated( EventArgs e )
		//------------------------------------------------------------------------
		{
			base.OnDialogActivated( e );

            if (!PreviewMode)
            {
                WizardDialog.WizardHeading     = string.Format("Welcome to {0}...", GlobalVariables.ProgramTitle);
                WizardDialog.WizardSubheading = "What do you want to do first?";
            }

		}

		//------------------------------------------------------------------------
		protected override void OnLayout( LayoutEventArgs levent )
		//------------------------------------------------------------------------
		{
			// Don't continue if the control isn't in the visual tree.
			if( this.Parent == null )
				return;

			// Determine some things
			int left       = _LeftMargin + DisplayRectangle.X;
			// Sets the panel's top edge one margin below the button row. With DisplayRectangle.Y
			// of 0 this is 10 + 10 + 130 = 150, while the buttons span 10 to 140.
			int top        = _TopMargin + DisplayRectangle.Y + _TopMargin + _ButtonSideLength;
			// The left column is always 0 here, so it takes away no width.
			int leftColumn = 0;
			int minimumWidth  = _RecentList.MinimumSize.Width +_InnerMargin;
			int minimumHeight = _RecentList.MinimumSize.Height;
			// The panel width is the client width minus 30 px, but never less than its minimum
			// width plus the inner margin; at 572 that gives 542.
			int width         = ClientRectangle.Width - ( _LeftMargin + _RightMargin + _InnerMargin + leftColumn );
			// The height is the client height minus 30 px, clamped to the panel's minimum height.
			// Because the top offset is then subtracted, a client height of 400 gives a panel 370
			// − 150 = 220 px tall.
			int height        = ClientRectangle.Height - ( _TopMargin + _BottomMargin + _InnerMargin );
			int newWidth      = Math.Max( minimumWidth, width );
			int newHeight     = Math.Max( minimumHeight, height );

			// Place the PodController
			_RecentList.SuspendLayout();

			_RecentList.Left = left;
			_RecentList.Top  = top; 
			_RecentList.Width  = newWidth;
			_RecentList.Height = newHeight - top;
			// MaximumSize is reset to the computed size on every pass, replacing the 2048 cap set
			// in the constructor.
			_RecentList.MaximumSize = new System.Drawing.Size(newWidth, newHeight - top);

			_RecentList.ResumeLayout( true );

            // The panel is placed first, and the base layout runs only afterwards.
            base.OnLayout(levent);
		}

        //------------------------------------------------------------------------
        public void LoadRecentList(UrlList urls)
        //------------------------------------------------------------------------
        {
            // Layout is suspended for both the page and the panel while cells are rebuilt, and
            // resumed together at the end.
            SuspendLayout();
            _RecentList.SuspendLayout();
            // Clearing first lets this method be called again without duplicating cells.
            _RecentList.Cells.Clear();

            // Reverse is applied to the duplicate rather than to urls itself, so the last entries
            // of urls are listed first.
            UrlList localUrls = urls.Duplicate();
            localUrls.Reverse();

            UrlList recentList = new UrlList();

            foreach (Url url in localUrls)
            {
                // The check runs before each add, so adding stops once the count exceeds 6; at
                // most seven files are listed.
                if (recentList.Count > 6)
                    break;
                recentList.Add(url);
            }

            foreach (Url url in recentList)
            {

                ControlCell cell = new ControlCell();
                cell.CellStyle = CellStyle.Cell;
                // Each cell carries a recent-file open command, with its URL as the default
                // argument.
                cell.Command = new FileOpenRecentFileCommand();
                cell.Command.DefaultArgument = url;

                cell.Image = ExternalImageManager.Shared.GetSmallImageForExtension(url);
                cell.ToolTipText = url.ToUIString();

                cell.Text = url.ToUIString();
                cell.Cursor = Cursors.Hand;
                // A click on any recent cell also closes the wizard, through URL_Click.
                cell.OnCellClicked += URL_Click;

                _RecentList.Cells.Add(cell);

            }

            // An empty input list yields one disabled placeholder cell, so the panel is never
            // blank.
            if (_RecentList.Cells.Count == 0)
            {
                var emptyCell = new ControlCell();
                emptyCell.CellStyle = CellStyle.Cell;
                emptyCell.Text = "(The recent project list is empty)";
                emptyCell.Enabled = false;
                _RecentList.Cells.Add(emptyCell);
            }

            _RecentList.PerformLayout();
            _RecentList.ResumeLayout();

            ResumeLayout(true);
            // Invalidating the children too makes the rebuilt cells repaint.
            Invalidate(true);

        }

        //------------------------------------------------------------------------
        private void URL_Click(object sender, EventArgs e)
        //------------------------------------------------------------------------
        {
            // The user clicked one of the recent items, so close the wizard...
            WizardDialog.Close();
        }

        //------------------------------------------------------------------------
        protected override bool OnControlClicked(Control c)
        //------------------------------------------------------------------------
        {
            // isHandled is filled by TryInvoke and decides between closing and re-showing the
            // wizard.
            bool isHandled = false;
            bool isOptionClicked = false;
            Command cmd = null;

            // Each button maps to exactly one command; any other control leaves cmd null and skips
            // straight to the base call.
            if( c == _NewMovieButton )
            {
                isOptionClicked = true;
                cmd = new FileNewProjectCommand();
            }

            if ( c == _RecordNewButton )
            {
                isOptionClicked = true;
                cmd = new TELTATRO.MimicMdiEditorApi.FileNewRecordRegionCommand();
            }

            if ( c == _OpenButton )
            {
                isOptionClicked = true;
                cmd = new FileOpenCommand();
            }

            if (c == _TutorialButton)
            {
                isOptionClicked = true;
                cmd = new TELTATRO.AppKit.HelpBrowseVideoTutorialsCommand();
            }

            // The wizard is hidden while the command runs. If the command is handled, the
            // wizard closes; if it is not, the wizard shows again.
            if (isOptionClicked && cmd != null)
            {
                // Then do what the button wanted to do...

                WizardDialog.Hide( );

                // Passes this page as both the source and the target of the command.
                CommandRouter.TryInvoke( this, this, cmd, null, out isHandled );

                // If the user goes and opens a file, or cancels...
                if (isHandled)
                    WizardDialog.Close();
                else
                    WizardDialog.Show();

            }


            // The base handler runs for every control, including the four option buttons, and its
            // result is returned.
            return base.OnControlClicked(c);
        }

	}
}
