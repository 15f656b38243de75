/*
 * A modal picker that lists the skins returned by CatapultProject.GetLangaugeSkins by full
 * language name and path. ManageLangaugeSkinsDialog.SelectTemplate uses it to choose the source
 * file for a new custom skin. OnDialogInit builds the grid and loads rows tagged with their Url.
 * OnUpdateUI enables OK only when the first selected row has a tag, and double-clicking a row acts
 * like OK. The caller reads SelectedUrl after Run returns.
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
	public class SelectTemplateLangaugeSkinDialog : TELTATRO.AppKit.Dialog {
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button mCancel;
		private TELTATRO.AppKit.CustomDataGridView mCurrent;
		private System.Windows.Forms.Button mOK;
		private System.Windows.Forms.Label label1;

		private TELTATRO.CoreKit.UrlList mFileList = new TELTATRO.CoreKit.UrlList();

		// public
		public TELTATRO.CoreKit.UrlList FileList { get { return mFileList; } }

		/// <summary>
		/// Returns the tag of the first selected row that holds an IUrl, in SelectedRows order.
		/// Because MultiSelect is on, only one of several selected rows is used, and null is
		/// returned when none qualifies.
		/// </summary>
		public TELTATRO.CoreKit.IUrl SelectedUrl {
			get {
				foreach (DataGridViewRow r in mCurrent.SelectedRows) {
					if (r.Tag is TELTATRO.CoreKit.IUrl url) return url;
				}

				return null;
			}
		}

		public SelectTemplateLangaugeSkinDialog() {
			InitializeComponent();
			HelpSystemCSHID = "Select_Template_Language_Skin_Dialog";
		}

		// Inherited from Dialog
		public override void InitLocalizedStrings() {
			base.InitLocalizedStrings();

			// text
			label1.Text = S.Get(2, "Select the language skin to use as a template for the new one:");
			this.Text = S.Get(3, "Select Template Language Skin");
			mCancel.Text = TELTATRO.AppKit.SharedStrings.DialogCancel;
			mOK.Text = TELTATRO.AppKit.SharedStrings.DialogOK;

			mCurrent.Text = S.Get(14, "dataGridView1");
		}

		protected void mCurrent_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e) {
			// A header row (index -1) is ignored, and a double-click acts only when OK is enabled.
			if (e.RowIndex >= 0 && mOK.Enabled) {
				OnControlClicked(mOK);
			}
		}

		protected override bool OnControlClicked(Control c) {
			// This adds no handling of its own; every click goes to the base dialog.
			return base.OnControlClicked(c);
		}

		protected override void OnDialogInit(EventArgs e) {
			base.OnDialogInit(e);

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
			// The header uses string 11 directly, since this dialog's own title is different.
			columnName.HeaderText = S.Get(11, "Language Skins");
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

		protected override void OnSelectedIndexChanged(Control c) {
			if (c == mCurrent) { return; } else base.OnSelectedIndexChanged(c);
		}

		protected override void OnUpdateUI(Control c) {
			base.OnUpdateUI(c);

			// OK needs a tagged first row, which matches what SelectedUrl can return.
			mOK.Enabled = (mCurrent.SelectedRows.Count > 0 && mCurrent.SelectedRows[0].Tag != null);
		}

		protected void LoadCurrent() {
			ClearList(mCurrent);
			// The list is sorted with Sort rather than by title, so row order comes from the
			// list's own ordering and not from the language names shown.
			mFileList = CatapultProject.GetLangaugeSkins();

			mFileList.Sort();
			foreach (Url u in mFileList) {
				// Unlike the manage dialog, the path is shown for every entry, whether or not its
				// file exists.
				DataGridViewRow r = AddRow(mCurrent, u.Name, u.ToFileSystemPath());
				r.Tag = u;

				DataGridViewCell nameCell = r.Cells[0];
				// The name cell is overwritten with the full language name derived from the file
				// name.
				nameCell.Value = XmlLanguageManager.Shared.GetFullName(u.GetFileName());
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
			this.mOK = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.mCurrent)).BeginInit();
			this.SuspendLayout();
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(354, 329);
			this.mCancel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(79, 23);
			this.mCancel.TabIndex = 9;
			this.mCancel.Text = "Cancel";
			// 
			// mCurrent
			// 
			this.mCurrent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mCurrent.BackgroundColor = System.Drawing.Color.White;
			this.mCurrent.BorderColor = System.Drawing.Color.DarkGray;
			this.mCurrent.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.mCurrent.Location = new System.Drawing.Point(12, 46);
			this.mCurrent.Name = "mCurrent";
			this.mCurrent.Size = new System.Drawing.Size(421, 267);
			this.mCurrent.TabIndex = 26;
			this.mCurrent.Text = "dataGridView1";
			// 
			// mOK
			// 
			this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOK.Location = new System.Drawing.Point(267, 329);
			this.mOK.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.mOK.Name = "mOK";
			this.mOK.Size = new System.Drawing.Size(81, 23);
			this.mOK.TabIndex = 34;
			this.mOK.Text = "OK";
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(13, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(420, 19);
			this.label1.TabIndex = 36;
			this.label1.Text = "Select the language skin to use as a template for the new one:";
			// 
			// SelectTemplateLangaugeSkinDialog
			// 
			this.AcceptButton = this.mOK;
			this.CancelButton = this.mCancel;
			this.ClientSize = new System.Drawing.Size(445, 362);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mOK);
			this.Controls.Add(this.mCurrent);
			this.Controls.Add(this.mCancel);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(205, 240);
			this.Name = "SelectTemplateLangaugeSkinDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Select Template Language Skin";
			((System.ComponentModel.ISupportInitialize)(this.mCurrent)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
