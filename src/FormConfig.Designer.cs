namespace GloryBridge {
	partial class FormConfig {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.lblUrlGlory = new System.Windows.Forms.Label();
			this.lblDestinationIP = new System.Windows.Forms.Label();
			this.lblAcceptPort = new System.Windows.Forms.Label();
			this.txtUrlGlory = new System.Windows.Forms.TextBox();
			this.txtDestinationIP = new System.Windows.Forms.TextBox();
			this.txtAcceptPort = new System.Windows.Forms.TextBox();
			this.btnAceptar = new System.Windows.Forms.Button();
			this.btnCancelar = new System.Windows.Forms.Button();
			this.lblConexionICS = new System.Windows.Forms.Label();
			this.cmbTipoConexionICS = new System.Windows.Forms.ComboBox();
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.txtPasswordICS = new System.Windows.Forms.TextBox();
			this.txtUserICS = new System.Windows.Forms.TextBox();
			this.lblPasswordICS = new System.Windows.Forms.Label();
			this.lblUserICS = new System.Windows.Forms.Label();
			this.panConexionDirecta = new System.Windows.Forms.Panel();
			this.txtURLICS = new System.Windows.Forms.TextBox();
			this.lblURLICS = new System.Windows.Forms.Label();
			this.panIpFinder = new System.Windows.Forms.Panel();
			this.txtPasswordIpFinder = new System.Windows.Forms.TextBox();
			this.lblPasswordIpFinder = new System.Windows.Forms.Label();
			this.txtUserIpFinder = new System.Windows.Forms.TextBox();
			this.lblUserIPFinder = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.panConexionDirecta.SuspendLayout();
			this.panIpFinder.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblUrlGlory
			// 
			this.lblUrlGlory.AutoSize = true;
			this.lblUrlGlory.Location = new System.Drawing.Point(13, 16);
			this.lblUrlGlory.Name = "lblUrlGlory";
			this.lblUrlGlory.Size = new System.Drawing.Size(62, 13);
			this.lblUrlGlory.TabIndex = 0;
			this.lblUrlGlory.Text = "Url servicio:";
			this.lblUrlGlory.Click += new System.EventHandler(this.lblUser_Click);
			// 
			// lblDestinationIP
			// 
			this.lblDestinationIP.AutoSize = true;
			this.lblDestinationIP.Location = new System.Drawing.Point(13, 43);
			this.lblDestinationIP.Name = "lblDestinationIP";
			this.lblDestinationIP.Size = new System.Drawing.Size(57, 13);
			this.lblDestinationIP.TabIndex = 1;
			this.lblDestinationIP.Text = "IP destino:";
			// 
			// lblAcceptPort
			// 
			this.lblAcceptPort.AutoSize = true;
			this.lblAcceptPort.Location = new System.Drawing.Point(13, 76);
			this.lblAcceptPort.Name = "lblAcceptPort";
			this.lblAcceptPort.Size = new System.Drawing.Size(66, 13);
			this.lblAcceptPort.TabIndex = 2;
			this.lblAcceptPort.Text = "Accept Port:";
			// 
			// txtUrlGlory
			// 
			this.txtUrlGlory.Location = new System.Drawing.Point(81, 16);
			this.txtUrlGlory.Name = "txtUrlGlory";
			this.txtUrlGlory.Size = new System.Drawing.Size(293, 20);
			this.txtUrlGlory.TabIndex = 3;
			// 
			// txtDestinationIP
			// 
			this.txtDestinationIP.Location = new System.Drawing.Point(81, 42);
			this.txtDestinationIP.Name = "txtDestinationIP";
			this.txtDestinationIP.Size = new System.Drawing.Size(122, 20);
			this.txtDestinationIP.TabIndex = 4;
			// 
			// txtAcceptPort
			// 
			this.txtAcceptPort.Location = new System.Drawing.Point(81, 69);
			this.txtAcceptPort.Name = "txtAcceptPort";
			this.txtAcceptPort.Size = new System.Drawing.Size(122, 20);
			this.txtAcceptPort.TabIndex = 5;
			// 
			// btnAceptar
			// 
			this.btnAceptar.Location = new System.Drawing.Point(106, 104);
			this.btnAceptar.Name = "btnAceptar";
			this.btnAceptar.Size = new System.Drawing.Size(75, 23);
			this.btnAceptar.TabIndex = 6;
			this.btnAceptar.Text = "Aceptar";
			this.btnAceptar.UseVisualStyleBackColor = true;
			this.btnAceptar.Click += new System.EventHandler(this.btnAceptar_Click);
			// 
			// btnCancelar
			// 
			this.btnCancelar.Location = new System.Drawing.Point(212, 104);
			this.btnCancelar.Name = "btnCancelar";
			this.btnCancelar.Size = new System.Drawing.Size(75, 23);
			this.btnCancelar.TabIndex = 7;
			this.btnCancelar.Text = "Cancelar";
			this.btnCancelar.UseVisualStyleBackColor = true;
			this.btnCancelar.Click += new System.EventHandler(this.btnCancelar_Click);
			// 
			// lblConexionICS
			// 
			this.lblConexionICS.AutoSize = true;
			this.lblConexionICS.Location = new System.Drawing.Point(184, 248);
			this.lblConexionICS.Name = "lblConexionICS";
			this.lblConexionICS.Size = new System.Drawing.Size(95, 13);
			this.lblConexionICS.TabIndex = 8;
			this.lblConexionICS.Text = "Conexión con ICS:";
			// 
			// cmbTipoConexionICS
			// 
			this.cmbTipoConexionICS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTipoConexionICS.FormattingEnabled = true;
			this.cmbTipoConexionICS.Items.AddRange(new object[] {
			"Directa",
			"IP Finder"});
			this.cmbTipoConexionICS.Location = new System.Drawing.Point(291, 245);
			this.cmbTipoConexionICS.Name = "cmbTipoConexionICS";
			this.cmbTipoConexionICS.Size = new System.Drawing.Size(121, 21);
			this.cmbTipoConexionICS.TabIndex = 7;
			this.cmbTipoConexionICS.SelectedIndexChanged += new System.EventHandler(this.cmbTipoConexionICS_SelectedIndexChanged);
			// 
			// dataGridView1
			// 
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Location = new System.Drawing.Point(183, 373);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.Size = new System.Drawing.Size(474, 112);
			this.dataGridView1.TabIndex = 8;
			// 
			// txtPasswordICS
			// 
			this.txtPasswordICS.Location = new System.Drawing.Point(526, 205);
			this.txtPasswordICS.Name = "txtPasswordICS";
			this.txtPasswordICS.PasswordChar = '*';
			this.txtPasswordICS.Size = new System.Drawing.Size(121, 20);
			this.txtPasswordICS.TabIndex = 13;
			// 
			// txtUserICS
			// 
			this.txtUserICS.Location = new System.Drawing.Point(526, 175);
			this.txtUserICS.Name = "txtUserICS";
			this.txtUserICS.Size = new System.Drawing.Size(121, 20);
			this.txtUserICS.TabIndex = 12;
			// 
			// lblPasswordICS
			// 
			this.lblPasswordICS.AutoSize = true;
			this.lblPasswordICS.Location = new System.Drawing.Point(427, 208);
			this.lblPasswordICS.Name = "lblPasswordICS";
			this.lblPasswordICS.Size = new System.Drawing.Size(76, 13);
			this.lblPasswordICS.TabIndex = 11;
			this.lblPasswordICS.Text = "Password ICS:";
			// 
			// lblUserICS
			// 
			this.lblUserICS.AutoSize = true;
			this.lblUserICS.Location = new System.Drawing.Point(427, 178);
			this.lblUserICS.Name = "lblUserICS";
			this.lblUserICS.Size = new System.Drawing.Size(66, 13);
			this.lblUserICS.TabIndex = 10;
			this.lblUserICS.Text = "Usuario ICS:";
			// 
			// panConexionDirecta
			// 
			this.panConexionDirecta.Controls.Add(this.txtURLICS);
			this.panConexionDirecta.Controls.Add(this.lblURLICS);
			this.panConexionDirecta.Controls.Add(this.panIpFinder);
			this.panConexionDirecta.Location = new System.Drawing.Point(182, 272);
			this.panConexionDirecta.Name = "panConexionDirecta";
			this.panConexionDirecta.Size = new System.Drawing.Size(475, 79);
			this.panConexionDirecta.TabIndex = 9;
			// 
			// txtURLICS
			// 
			this.txtURLICS.Location = new System.Drawing.Point(109, 18);
			this.txtURLICS.Name = "txtURLICS";
			this.txtURLICS.Size = new System.Drawing.Size(353, 20);
			this.txtURLICS.TabIndex = 3;
			// 
			// lblURLICS
			// 
			this.lblURLICS.AutoSize = true;
			this.lblURLICS.Location = new System.Drawing.Point(3, 21);
			this.lblURLICS.Name = "lblURLICS";
			this.lblURLICS.Size = new System.Drawing.Size(100, 13);
			this.lblURLICS.TabIndex = 0;
			this.lblURLICS.Text = "Dirección URL ICS:";
			// 
			// panIpFinder
			// 
			this.panIpFinder.Controls.Add(this.txtPasswordIpFinder);
			this.panIpFinder.Controls.Add(this.lblPasswordIpFinder);
			this.panIpFinder.Controls.Add(this.txtUserIpFinder);
			this.panIpFinder.Controls.Add(this.lblUserIPFinder);
			this.panIpFinder.Location = new System.Drawing.Point(1, 0);
			this.panIpFinder.Name = "panIpFinder";
			this.panIpFinder.Size = new System.Drawing.Size(464, 79);
			this.panIpFinder.TabIndex = 14;
			// 
			// txtPasswordIpFinder
			// 
			this.txtPasswordIpFinder.Location = new System.Drawing.Point(108, 44);
			this.txtPasswordIpFinder.Name = "txtPasswordIpFinder";
			this.txtPasswordIpFinder.PasswordChar = '*';
			this.txtPasswordIpFinder.Size = new System.Drawing.Size(121, 20);
			this.txtPasswordIpFinder.TabIndex = 15;
			// 
			// lblPasswordIpFinder
			// 
			this.lblPasswordIpFinder.AutoSize = true;
			this.lblPasswordIpFinder.Location = new System.Drawing.Point(3, 47);
			this.lblPasswordIpFinder.Name = "lblPasswordIpFinder";
			this.lblPasswordIpFinder.Size = new System.Drawing.Size(101, 13);
			this.lblPasswordIpFinder.TabIndex = 14;
			this.lblPasswordIpFinder.Text = "Password IP Finder:";
			// 
			// txtUserIpFinder
			// 
			this.txtUserIpFinder.Location = new System.Drawing.Point(109, 18);
			this.txtUserIpFinder.Name = "txtUserIpFinder";
			this.txtUserIpFinder.Size = new System.Drawing.Size(121, 20);
			this.txtUserIpFinder.TabIndex = 3;
			// 
			// lblUserIPFinder
			// 
			this.lblUserIPFinder.AutoSize = true;
			this.lblUserIPFinder.Location = new System.Drawing.Point(3, 21);
			this.lblUserIPFinder.Name = "lblUserIPFinder";
			this.lblUserIPFinder.Size = new System.Drawing.Size(88, 13);
			this.lblUserIPFinder.TabIndex = 0;
			this.lblUserIPFinder.Text = "Usuario IPFinder:";
			// 
			// FormConfig
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(389, 135);
			this.Controls.Add(this.txtPasswordICS);
			this.Controls.Add(this.txtUserICS);
			this.Controls.Add(this.dataGridView1);
			this.Controls.Add(this.lblPasswordICS);
			this.Controls.Add(this.lblUserICS);
			this.Controls.Add(this.cmbTipoConexionICS);
			this.Controls.Add(this.lblConexionICS);
			this.Controls.Add(this.btnCancelar);
			this.Controls.Add(this.btnAceptar);
			this.Controls.Add(this.txtDestinationIP);
			this.Controls.Add(this.txtUrlGlory);
			this.Controls.Add(this.lblDestinationIP);
			this.Controls.Add(this.lblAcceptPort);
			this.Controls.Add(this.txtAcceptPort);
			this.Controls.Add(this.lblUrlGlory);
			this.Controls.Add(this.panConexionDirecta);
			this.Name = "FormConfig";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Configuración cajón Glory";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.panConexionDirecta.ResumeLayout(false);
			this.panConexionDirecta.PerformLayout();
			this.panIpFinder.ResumeLayout(false);
			this.panIpFinder.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label lblUrlGlory;
		private System.Windows.Forms.Label lblDestinationIP;
		private System.Windows.Forms.Label lblAcceptPort;
		private System.Windows.Forms.TextBox txtUrlGlory;
		private System.Windows.Forms.TextBox txtDestinationIP;
		private System.Windows.Forms.TextBox txtAcceptPort;
		private System.Windows.Forms.Button btnAceptar;
		private System.Windows.Forms.Button btnCancelar;
		private System.Windows.Forms.Label lblConexionICS;
		private System.Windows.Forms.ComboBox cmbTipoConexionICS;
		private System.Windows.Forms.DataGridView dataGridView1;
		private System.Windows.Forms.TextBox txtPasswordICS;
		private System.Windows.Forms.TextBox txtUserICS;
		private System.Windows.Forms.Label lblPasswordICS;
		private System.Windows.Forms.Label lblUserICS;
		private System.Windows.Forms.Panel panConexionDirecta;
		private System.Windows.Forms.TextBox txtURLICS;
		private System.Windows.Forms.Label lblURLICS;
		private System.Windows.Forms.Panel panIpFinder;
		private System.Windows.Forms.TextBox txtPasswordIpFinder;
		private System.Windows.Forms.Label lblPasswordIpFinder;
		private System.Windows.Forms.TextBox txtUserIpFinder;
		private System.Windows.Forms.Label lblUserIPFinder;
	}
}
