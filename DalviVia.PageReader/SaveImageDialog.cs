/*
 * Shows a topmost dialog of checkboxes that choose which front and back images (visible, IR, UV)
 * get saved, plus a box to remember the choice. The constructor records the window that was in
 * front, lowers it from the topmost band, brings the dialog forward and fills the boxes from the
 * shared settings. Each click writes its box into the settings and saves them at once, so choices
 * are saved before OK is pressed. On close, the recorded window is brought back to the front.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DalviVia.PageReader
{
	public class SaveImageDialog : Form
	{
		[DllImport("user32.dll")]
		public static extern int GetWindowText(IntPtr hwnd, System.Text.StringBuilder title, int count);

		[DllImport("user32.dll")]
		public static extern IntPtr GetForegroundWindow();

		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hwnd);

		[DllImport("user32.dll")]
		public static extern bool SetActiveWindow(IntPtr hwnd);

		[DllImport("user32.dll")]
		public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

		/// <summary>
		/// Shared default settings object. The boxes read from it in the constructor and the click
		/// handlers write back to it.
		/// </summary>
		private AssemblySettings _cfg = AssemblySettings.Default;
		/// <summary>
		/// Window that was in front when the dialog was built. It is read only in FormClosed, to
		/// hand focus back.
		/// </summary>
		IntPtr HWNDcurrentActiveWindow;
		public SaveImageDialog()
		{
			InitializeComponent();
			// Captured before this dialog takes the foreground, otherwise it would return the
			// dialog itself; FormClosed gives focus back to this window.
			this.HWNDcurrentActiveWindow = SaveImageDialog.GetForegroundWindow();
			// -2 is HWND_NOTOPMOST and 19 is SWP_NOSIZE|SWP_NOMOVE|SWP_NOACTIVATE, so the previous
			// window leaves the topmost band unmoved and cannot cover the dialog.
			SaveImageDialog.SetWindowPos(this.HWNDcurrentActiveWindow, (IntPtr)(-2), 0, 0, 0, 0, 19u);
			SaveImageDialog.SetForegroundWindow(base.Handle);
			// -1 is HWND_TOPMOST and 64 is SWP_SHOWWINDOW; the dialog keeps its current bounds.
			SaveImageDialog.SetWindowPos(base.Handle, (IntPtr)(-1), this.Location.X, this.Location.Y, this.Size.Width, this.Size.Height, 64u);
			SaveImageDialog.SetActiveWindow(base.Handle);
			// The front and back boxes of one light start from the same setting, for example
			// checkVisBack from NormalImage.
			this.checkSaveIRimage.Checked = this._cfg.IrImage;
			this.checkSaveVisibleImage.Checked = this._cfg.NormalImage;
			this.checkUVimage.Checked = this._cfg.UvImage;
			this.checkVisBack.Checked = this._cfg.NormalImage;
			this.checkIRback.Checked = this._cfg.IrImage;
			this.checkUVback.Checked = this._cfg.UvImage;
			this.checkRememberChoice.Checked = this._cfg.RememberChooseSaveImafe;
			// With focus on OK, Enter presses it and closes the dialog with DialogResult.OK.
			this.butOK.Select();
			this.butOK.Focus();
		}

		private void checkRememberChoice_Click(object sender, EventArgs e)
		{
			// A CheckBox toggles Checked before raising Click, so the handler reads the new state.
			this._cfg.RememberChooseSaveImafe = this.checkRememberChoice.Checked;
			this._cfg.Save(true);
		}

		// Each light has one setting for both sides, so a front or a back box sets the same one.
		private void checkUVimage_Click(object sender, EventArgs e)
		{
			this._cfg.UvImage = this.checkUVimage.Checked;
			this._cfg.Save(true);
		}

		private void checkSaveIRimage_Click(object sender, EventArgs e)
		{
			this._cfg.IrImage = this.checkSaveIRimage.Checked;
			this._cfg.Save(true);
		}

		private void checkSaveVisibleImage_Click(object sender, EventArgs e)
		{
			this._cfg.NormalImage = this.checkSaveVisibleImage.Checked;
			this._cfg.Save(true);
		}

		private void checkUVback_Click(object sender, EventArgs e)
		{
			this._cfg.UvImage = this.checkUVback.Checked;
			this._cfg.Save(true);
		}

		private void checkIRback_Click(object sender, EventArgs e)
		{
			this._cfg.IrImage = this.checkIRback.Checked;
			this._cfg.Save(true);
		}

		private void checkVisBack_Click(object sender, EventArgs e)
		{
			this._cfg.NormalImage = this.checkVisBack.Checked;
			this._cfg.Save(true);
		}

		/// <summary>
		/// Runs however the dialog closes, by OK or by the title bar.
		/// </summary>
		private void SaveImageDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			SaveImageDialog.SetForegroundWindow(this.HWNDcurrentActiveWindow);
			// 0 is HWND_TOP and 3 is SWP_NOSIZE|SWP_NOMOVE, so the window comes to the top but is
			// not made topmost again.
			SaveImageDialog.SetWindowPos(this.HWNDcurrentActiveWindow, (IntPtr)0, 0, 0, 0, 0, 3u);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components;
		private CheckBox checkUVimage;
		private CheckBox checkSaveIRimage;
		private CheckBox checkSaveVisibleImage;
		private Button butOK;
		private CheckBox checkRememberChoice;
		private Label label1;
		private Panel panel1;
		private CheckBox checkVisBack;
		private CheckBox checkIRback;
		private CheckBox checkUVback;

		/// <summary>
		/// Designer layout: front boxes in the left column, back boxes at x=149, and a one-pixel
		/// panel as a divider above the remember box. It also wires every Click handler and
		/// FormClosed.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveImageDialog));
			this.checkUVimage = new System.Windows.Forms.CheckBox();
			this.checkSaveIRimage = new System.Windows.Forms.CheckBox();
			this.checkSaveVisibleImage = new System.Windows.Forms.CheckBox();
			this.butOK = new System.Windows.Forms.Button();
			this.checkRememberChoice = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.checkVisBack = new System.Windows.Forms.CheckBox();
			this.checkIRback = new System.Windows.Forms.CheckBox();
			this.checkUVback = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkUVimage
			// 
			this.checkUVimage.AutoSize = true;
			this.checkUVimage.Location = new System.Drawing.Point(12, 36);
			this.checkUVimage.Name = "checkUVimage";
			this.checkUVimage.Size = new System.Drawing.Size(100, 17);
			this.checkUVimage.TabIndex = 0;
			this.checkUVimage.Text = "Save UV image";
			this.checkUVimage.UseVisualStyleBackColor = true;
			this.checkUVimage.Click += new System.EventHandler(this.checkUVimage_Click);
			// 
			// checkSaveIRimage
			// 
			this.checkSaveIRimage.AutoSize = true;
			this.checkSaveIRimage.Location = new System.Drawing.Point(12, 59);
			this.checkSaveIRimage.Name = "checkSaveIRimage";
			this.checkSaveIRimage.Size = new System.Drawing.Size(96, 17);
			this.checkSaveIRimage.TabIndex = 1;
			this.checkSaveIRimage.Text = "Save IR image";
			this.checkSaveIRimage.UseVisualStyleBackColor = true;
			this.checkSaveIRimage.Click += new System.EventHandler(this.checkSaveIRimage_Click);
			// 
			// checkSaveVisibleImage
			// 
			this.checkSaveVisibleImage.AutoSize = true;
			this.checkSaveVisibleImage.Location = new System.Drawing.Point(12, 82);
			this.checkSaveVisibleImage.Name = "checkSaveVisibleImage";
			this.checkSaveVisibleImage.Size = new System.Drawing.Size(115, 17);
			this.checkSaveVisibleImage.TabIndex = 2;
			this.checkSaveVisibleImage.Text = "Save Visible image";
			this.checkSaveVisibleImage.UseVisualStyleBackColor = true;
			this.checkSaveVisibleImage.Click += new System.EventHandler(this.checkSaveVisibleImage_Click);
			// 
			// butOK
			// 
			this.butOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.butOK.Location = new System.Drawing.Point(106, 149);
			this.butOK.Name = "butOK";
			this.butOK.Size = new System.Drawing.Size(75, 23);
			this.butOK.TabIndex = 3;
			this.butOK.Text = "OK";
			this.butOK.UseVisualStyleBackColor = true;
			// 
			// checkRememberChoice
			// 
			this.checkRememberChoice.AutoSize = true;
			this.checkRememberChoice.Location = new System.Drawing.Point(12, 122);
			this.checkRememberChoice.Name = "checkRememberChoice";
			this.checkRememberChoice.Size = new System.Drawing.Size(178, 17);
			this.checkRememberChoice.TabIndex = 4;
			this.checkRememberChoice.Text = "Remember choice && stop asking";
			this.checkRememberChoice.UseVisualStyleBackColor = true;
			this.checkRememberChoice.Click += new System.EventHandler(this.checkRememberChoice_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(9, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(108, 13);
			this.label1.TabIndex = 5;
			this.label1.Text = "Add images to profile:";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel1.Location = new System.Drawing.Point(12, 114);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(272, 1);
			this.panel1.TabIndex = 6;
			// 
			// checkVisBack
			// 
			this.checkVisBack.AutoSize = true;
			this.checkVisBack.Location = new System.Drawing.Point(149, 82);
			this.checkVisBack.Name = "checkVisBack";
			this.checkVisBack.Size = new System.Drawing.Size(143, 17);
			this.checkVisBack.TabIndex = 9;
			this.checkVisBack.Text = "Save Visible Back image";
			this.checkVisBack.UseVisualStyleBackColor = true;
			this.checkVisBack.Click += new System.EventHandler(this.checkVisBack_Click);
			// 
			// checkIRback
			// 
			this.checkIRback.AutoSize = true;
			this.checkIRback.Location = new System.Drawing.Point(149, 59);
			this.checkIRback.Name = "checkIRback";
			this.checkIRback.Size = new System.Drawing.Size(124, 17);
			this.checkIRback.TabIndex = 8;
			this.checkIRback.Text = "Save IR Back image";
			this.checkIRback.UseVisualStyleBackColor = true;
			this.checkIRback.Click += new System.EventHandler(this.checkIRback_Click);
			// 
			// checkUVback
			// 
			this.checkUVback.AutoSize = true;
			this.checkUVback.Location = new System.Drawing.Point(149, 36);
			this.checkUVback.Name = "checkUVback";
			this.checkUVback.Size = new System.Drawing.Size(128, 17);
			this.checkUVback.TabIndex = 7;
			this.checkUVback.Text = "Save UV Back image";
			this.checkUVback.UseVisualStyleBackColor = true;
			this.checkUVback.Click += new System.EventHandler(this.checkUVback_Click);
			// 
			// SaveImageDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(306, 183);
			this.Controls.Add(this.checkVisBack);
			this.Controls.Add(this.checkIRback);
			this.Controls.Add(this.checkUVback);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkRememberChoice);
			this.Controls.Add(this.butOK);
			this.Controls.Add(this.checkSaveVisibleImage);
			this.Controls.Add(this.checkSaveIRimage);
			this.Controls.Add(this.checkUVimage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SaveImageDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Save Image Dialog";
			this.TopMost = true;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SaveImageDialog_FormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
