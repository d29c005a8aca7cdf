namespace GloryBridge {
	partial class FormMain {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.menuStrip = new System.Windows.Forms.MenuStrip();
			this.mnuConfiguracion = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuSalir = new System.Windows.Forms.ToolStripMenuItem();
			this.txtLog = new System.Windows.Forms.TextBox();
			this.txtLogError = new System.Windows.Forms.TextBox();
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.cmnuIcono = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmnuConfiguracion = new System.Windows.Forms.ToolStripMenuItem();
			this.cmnuSalir = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStrip.SuspendLayout();
			this.cmnuIcono.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip
			// 
			this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mnuConfiguracion,
			this.mnuSalir});
			this.menuStrip.Location = new System.Drawing.Point(0, 0);
			this.menuStrip.Name = "menuStrip";
			this.menuStrip.Size = new System.Drawing.Size(684, 24);
			this.menuStrip.TabIndex = 0;
			// 
			// mnuConfiguracion
			// 
			this.mnuConfiguracion.Name = "mnuConfiguracion";
			this.mnuConfiguracion.Size = new System.Drawing.Size(95, 20);
			this.mnuConfiguracion.Text = "Configuración";
			this.mnuConfiguracion.Click += new System.EventHandler(this.mnuConfiguracion_Click);
			// 
			// mnuSalir
			// 
			this.mnuSalir.Name = "mnuSalir";
			this.mnuSalir.Size = new System.Drawing.Size(41, 20);
			this.mnuSalir.Text = "Salir";
			this.mnuSalir.Click += new System.EventHandler(this.mnuSalir_Click);
			// 
			// txtLog
			// 
			this.txtLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtLog.Location = new System.Drawing.Point(12, 27);
			this.txtLog.Multiline = true;
			this.txtLog.Name = "txtLog";
			this.txtLog.ReadOnly = true;
			this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtLog.Size = new System.Drawing.Size(660, 300);
			this.txtLog.TabIndex = 1;
			// 
			// txtLogError
			// 
			this.txtLogError.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtLogError.ForeColor = System.Drawing.Color.DarkRed;
			this.txtLogError.Location = new System.Drawing.Point(12, 333);
			this.txtLogError.Multiline = true;
			this.txtLogError.Name = "txtLogError";
			this.txtLogError.ReadOnly = true;
			this.txtLogError.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtLogError.Size = new System.Drawing.Size(660, 116);
			this.txtLogError.TabIndex = 2;
			// 
			// notifyIcon
			// 
			this.notifyIcon.ContextMenuStrip = this.cmnuIcono;
			this.notifyIcon.Icon = System.Drawing.SystemIcons.Application;
			this.notifyIcon.Text = "GloryBridge";
			this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
			// 
			// cmnuIcono
			// 
			this.cmnuIcono.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.cmnuConfiguracion,
			this.cmnuSalir});
			this.cmnuIcono.Name = "cmnuIcono";
			this.cmnuIcono.Size = new System.Drawing.Size(151, 48);
			// 
			// cmnuConfiguracion
			// 
			this.cmnuConfiguracion.Name = "cmnuConfiguracion";
			this.cmnuConfiguracion.Size = new System.Drawing.Size(150, 22);
			this.cmnuConfiguracion.Text = "Configuración";
			this.cmnuConfiguracion.Click += new System.EventHandler(this.mnuConfiguracion_Click);
			// 
			// cmnuSalir
			// 
			this.cmnuSalir.Name = "cmnuSalir";
			this.cmnuSalir.Size = new System.Drawing.Size(150, 22);
			this.cmnuSalir.Text = "Salir";
			this.cmnuSalir.Click += new System.EventHandler(this.mnuSalir_Click);
			// 
			// FormMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(684, 461);
			this.Controls.Add(this.txtLogError);
			this.Controls.Add(this.txtLog);
			this.Controls.Add(this.menuStrip);
			this.Icon = System.Drawing.SystemIcons.Application;
			this.MainMenuStrip = this.menuStrip;
			this.Name = "FormMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "GloryBridge";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
			this.menuStrip.ResumeLayout(false);
			this.menuStrip.PerformLayout();
			this.cmnuIcono.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.MenuStrip menuStrip;
		private System.Windows.Forms.ToolStripMenuItem mnuConfiguracion;
		private System.Windows.Forms.ToolStripMenuItem mnuSalir;
		private System.Windows.Forms.TextBox txtLog;
		private System.Windows.Forms.TextBox txtLogError;
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private System.Windows.Forms.ContextMenuStrip cmnuIcono;
		private System.Windows.Forms.ToolStripMenuItem cmnuConfiguracion;
		private System.Windows.Forms.ToolStripMenuItem cmnuSalir;
	}
}
