/*
 * Shows every language skin file in a grid, with factory-installed files in bold and user-defined
 * files in italics, and lets the user open or recycle them. OnDialogInit builds the two columns
 * and calls LoadCurrent, which refills mFileList and tags each row with its Url. OnUpdateUI,
 * OnControlClicked and the double-click handler read those tags to decide what is enabled and what
 * to act on. Opening a factory skin first runs InstallFile, which copies it (or a template picked
 * in SelectTemplateLangaugeSkinDialog) to the custom-skin URL for the same file name, and then
 * sends an open-file command to the caller. Removing sends only custom skins to the Recycle Bin,
 * after confirmation, and then reloads the list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.CatapultProjectKit;
using S = TELTATRO.CatapultLanguageSkinKit.LanguageSkinStrings;

namespace TELTATRO.CatapultLanguageSkinKit {
	public class ManageLangaugeSkinsDialog : TELTATRO.AppKit.Dialog {
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button mCancel;
		private TELTATRO.AppKit.CustomDataGridView mCurrent;
		private System.Windows.Forms.Button mRemove;
		private System.Windows.Forms.Button mOpen;
		private System.Windows.Forms.Label mLabel;

		/// <summary>
		/// LoadCurrent replaces this list each time it runs, so a list assigned through FileList
		/// lasts only until the next reload.
		/// </summary>
		private TELTATRO.CoreKit.UrlList mFileList = new TELTATRO.CoreKit.UrlList();

		// public
		public TELTATRO.CoreKit.UrlList FileList { get { return mFileList; } set { mFileList = value; } }

		public ManageLangaugeSkinsDialog() {
			InitializeComponent();
			HelpSystemCSHID = "Language_Skins_Dialog";
		}

		// Inherited from Dialog
		public override void InitLocalizedStrings() {
			base.InitLocalizedStrings();

			// text
			mRemove.Text = S.Get(8, "Remove User Defined File...");
			mOpen.Text = S.Get(9, "Open File For Editing");
			this.Text = S.Get(11, "Language Skins");
			mCancel.Text = S.Get(7, "Close");
			mLabel.Text = S.Get(16, "Flare uses 'Language Skins' to localize the WebHelp Skins when generating WebHelp output. Language Skins below in bold are factory installed. Language Skins in italics are user defined.");

			mCurrent.Text = S.Get(15, "dataGridView1");
		}

		protected void mCurrent_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e) {
			// A row index of -1 is the column header, so header double-clicks are ignored. Tying
			// this to mOpen.Enabled makes a double-click follow the same rules as the Open button.
			if (e.RowIndex >= 0 && mOpen.Enabled) {
				OnControlClicked(mOpen);
			}
		}

		protected override bool OnControlClicked(Control c) {
			if (c == mRemove) {
				RemoveFiles();
				return true;
			}
			else if (c == mOpen) {
				OpenFile();
				return true;
			}
			return base.OnControlClicked(c);
		}

		protected override void OnDialogInit(EventArgs e) {
			base.OnDialogInit(e);

			// For this brand the label set in InitLocalizedStrings is replaced by a shorter text
			// that keeps only the bold/italic legend.
			if (Branding.Name == TELTATRO.CoreKit.Brand.RoboHelp) {
				mLabel.Text = S.Get(13, "Language Skins below in bold are factory installed. Language Skins in italics are user defined.");
			}

			// init list here
			mCurrent.BackgroundColor = Color.White;
			mCurrent.GridColor = Color.White;
			mCurrent.AllowUserToAddRows = false;
			mCurrent.AllowUserToDeleteRows = false;
			mCurrent.AllowUserToOrderColumns = false;
			mCurrent.AllowUserToResizeColumns = true;
			mCurrent.AllowUserToResizeRows = false;
			mCurrent.MultiSelect = true;
			mCurrent.RowHeadersVisible = false;
			mCurrent.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			mCurrent.CellContentDoubleClick += new DataGridViewCellEventHandler(mCurrent_CellContentDoubleClick);

			// Create new text column
			DataGridViewTextBoxColumn columnName = new DataGridViewTextBoxColumn();
			columnName.Name = "Language";
			// The header reuses the dialog's localized title instead of looking up its own string.
			columnName.HeaderText = this.Text;
			columnName.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			columnName.Resizable = DataGridViewTriState.False;
			columnName.ReadOnly = true;
			mCurrent.Columns.Add(columnName);

			DataGridViewTextBoxColumn columnPath = new DataGridViewTextBoxColumn();
			columnPath.Name = "Path";
			columnPath.HeaderText = S.Get(1, "Path");
			columnPath.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			columnPath.Resizable = DataGridViewTriState.True;
			columnPath.ReadOnly = true;
			mCurrent.Columns.Add(columnPath);
			mCurrent.AddFillerColumn();

			LoadCurrent();
		}

		protected override void OnDialogActivated(EventArgs e) {
			base.OnDialogActivated(e);
			mCurrent.Focus();
		}

		protected override void OnSelectedIndexChanged(Control c) {
			// Selection changes in the grid are kept from the base handler; all other controls are
			// passed on.
			if (c == mCurrent) { return; } else base.OnSelectedIndexChanged(c);
		}

		protected override void OnUpdateUI(Control c) {
			base.OnUpdateUI(c);

			// Only selected rows tagged with a custom skin are counted, so Remove is enabled only
			// if at least one selected file can actually be recycled. Open only needs the first
			// selected row to carry a tag.
			int nSelected = 0;
			foreach (DataGridViewRow r in mCurrent.SelectedRows) {
				Url url = r.Tag as Url;
				if (url != null && CatapultProject.IsCustomLanguageSkin(url)) {
					nSelected++;
				}
			}

			mRemove.Enabled = (nSelected > 0);
			mOpen.Enabled = (mCurrent.SelectedRows.Count > 0 && mCurrent.SelectedRows[0].Tag != null);
		}

		protected IUrl InstallFile(IUrl url) {
			// The target is the custom-skin URL for the same file name. If a file already exists
			// there, it is returned unchanged, with no copy and no message.
			IUrl urlNew = CatapultProject.GetCustomLanguageSkinUrl(url.GetFileName());
			if (urlNew.DoesFileExist()) { return urlNew; } // already exists there... leave it alone
			IUrl urlSource = url;
			// If the source file is missing, the user chooses a template to copy instead.
			// Cancelling returns null, which makes OpenFile stop.
			if (!url.DoesFileExist()) {
				urlSource = SelectTemplate(urlNew);
				if (urlSource == null) { return null; }
			}

			// try to copy it
			if (!FileSystem.Shared.TryCopyFile(urlSource, urlNew)) {
				return null;
			}

			// created information
			UA.Format(S.Get(5, "Created Language Skin file {0}"), urlNew.ToFileSystemPath());
			UA.ConfirmOK();

			return urlNew;
		}

		protected void LoadCurrent() {
			mCurrent.BeginLoad();
			ClearList(mCurrent);
			// Each title is set to the full language name derived from the file name before
			// sorting, so rows are ordered by the name the user sees.
			mFileList = CatapultProject.GetAllLangaugeSkins();

			foreach (Url u in mFileList) {
				u.Title = XmlLanguageManager.Shared.GetFullName(u.GetFileName());
			}

			mFileList.SortOnTitle();

			foreach (Url u in mFileList) {
				// The path starts empty and is filled in only for files that exist. A missing file
				// is listed with its title in the normal font and no path.
				DataGridViewRow r = AddRow(mCurrent, u.Name, "");
				r.Tag = u;

				DataGridViewCell nameCell = r.Cells[0];
				nameCell.Value = u.Title;

				bool custom = CatapultProject.IsCustomLanguageSkin(u);
				if (!custom && u.DoesFileExist()) {
					nameCell.Style.Font = new Font(this.Font, FontStyle.Bold);
					// The Path cell shares the name cell's style, so both cells use the same bold
					// or italic font.
					r.Cells["Path"].Style = nameCell.Style;
					r.Cells["Path"].Value = u.ToFileSystemPath();
				}
				else if (custom && u.DoesFileExist()) {
					nameCell.Style.Font = new Font(this.Font, FontStyle.Italic);
					r.Cells["Path"].Style = nameCell.Style;
					r.Cells["Path"].Value = u.ToFileSystemPath();
				}
			}
			mCurrent.EndLoad();
		}

		protected void OpenFile() {
			// A factory skin is first installed as a custom copy. If that fails or is cancelled,
			// the method returns at once, leaving the dialog open and skipping any later rows,
			// while open commands already sent for earlier rows stand.
			foreach (DataGridViewRow r in mCurrent.SelectedRows) {
				Url url = r.Tag as Url;
				if (url == null) continue;
				IUrl openUrl = url;
				if (!CatapultProject.IsCustomLanguageSkin(url)) {
					// offer to create a custom
					openUrl = InstallFile(url);
					if (openUrl == null) { return; }
				}

				FileOpenThisFileCommand cmd = new FileOpenThisFileCommand(openUrl);
				CommandRouter.TryInvoke(Caller as IResponder, this, cmd);
			}

			CloseDialog(DialogResult.OK);
		}

		protected void RemoveFiles() {
			// One confirmation covers the whole selection, and selected factory skins are skipped
			// without notice.
			UA.Format(S.Get(6, "Confirm sending the selected custom user defined Language Skin(s) to the Recycle Bin?"));
			if (!UA.ConfirmOKCancel()) { return; }

			foreach (DataGridViewRow r in mCurrent.SelectedRows) {
				Url url = r.Tag as Url;
				if (url != null && CatapultProject.IsCustomLanguageSkin(url)) {
					UA.TryRecycleFile(url);
				}
			}
			// The rows are rebuilt, so the buttons are re-evaluated against the new selection.
			LoadCurrent();
			OnUpdateUI(mCurrent);
		}

		protected IUrl SelectTemplate(IUrl url) {
			using (SelectTemplateLangaugeSkinDialog d = new SelectTemplateLangaugeSkinDialog()) {
				// Only Cancel yields null. Any other result returns SelectedUrl, which is still
				// null if no tagged row was selected.
				DialogResult res = d.Run(this);
				if (res == DialogResult.Cancel) { return null; }
				return d.SelectedUrl;
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.mCancel = new System.Windows.Forms.Button();
			this.mCurrent = new TELTATRO.AppKit.CustomDataGridView();
			this.mRemove = new System.Windows.Forms.Button();
			this.mOpen = new System.Windows.Forms.Button();
			this.mLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.mCurrent)).BeginInit();
			this.SuspendLayout();
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(354, 442);
			this.mCancel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(79, 23);
			this.mCancel.TabIndex = 9;
			this.mCancel.Text = "Close";
			// 
			// mCurrent
			// 
			this.mCurrent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mCurrent.AutoSelectOnRightClick = true;
			this.mCurrent.BackgroundColor = System.Drawing.Color.White;
			this.mCurrent.BorderColor = System.Drawing.Color.DarkGray;
			this.mCurrent.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.mCurrent.Location = new System.Drawing.Point(12, 90);
			this.mCurrent.Name = "mCurrent";
			this.mCurrent.RemoveSelectedRowsOnDelete = false;
			this.mCurrent.Size = new System.Drawing.Size(421, 319);
			this.mCurrent.SyncXml = false;
			this.mCurrent.SyncXmlChild = "Node";
			this.mCurrent.SyncXmlRoot = "Root";
			this.mCurrent.TabIndex = 26;
			this.mCurrent.Text = "dataGridView1";
			// 
			// mRemove
			// 
			this.mRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mRemove.Location = new System.Drawing.Point(12, 415);
			this.mRemove.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.mRemove.Name = "mRemove";
			this.mRemove.Size = new System.Drawing.Size(219, 23);
			this.mRemove.TabIndex = 28;
			this.mRemove.Text = "Remove User Defined File...";
			// 
			// mOpen
			// 
			this.mOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mOpen.Location = new System.Drawing.Point(12, 442);
			this.mOpen.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.mOpen.Name = "mOpen";
			this.mOpen.Size = new System.Drawing.Size(219, 23);
			this.mOpen.TabIndex = 34;
			this.mOpen.Text = "Open File For Editing";
			// 
			// mLabel
			// 
			this.mLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mLabel.Location = new System.Drawing.Point(13, 9);
			this.mLabel.Name = "mLabel";
			this.mLabel.Size = new System.Drawing.Size(420, 67);
			this.mLabel.TabIndex = 36;
			this.mLabel.Text = "Flare uses 'Language Skins' to localize the WebHelp Skins when generating WebHelp output. Language Skins below in bold are factory installed. Language Skins in italics are user defined.";
			// 
			// ManageLangaugeSkinsDialog
			// 
			this.CancelButton = this.mCancel;
			this.ClientSize = new System.Drawing.Size(445, 475);
			this.Controls.Add(this.mLabel);
			this.Controls.Add(this.mRemove);
			this.Controls.Add(this.mOpen);
			this.Controls.Add(this.mCurrent);
			this.Controls.Add(this.mCancel);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(349, 285);
			this.Name = "ManageLangaugeSkinsDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Language Skins";
			((System.ComponentModel.ISupportInitialize)(this.mCurrent)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
