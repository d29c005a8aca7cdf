/*
 * Edits UrlGlory, DestinationIP and AcceptPort on ICSSingleton.Instance.Parametros. The
 * constructor copies the stored values into the text boxes. Aceptar validates them, writes them
 * back, hides the form and then calls the callback registered through saveConfigAction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GloryBridge;

namespace GloryBridge {
	public partial class FormConfig : Form {
		/// <summary>
		/// Called with true once the parameters are saved, so saveConfigAction must be called
		/// before the user can press Aceptar.
		/// </summary>
		private Action<bool> save_action = null;
		/// <summary>
		/// Fields are filled only here, so showing the same hidden instance again keeps whatever
		/// text it had last.
		/// </summary>
		public FormConfig() {
			InitializeComponent();
			
			this.txtUrlGlory.Text = ICSSingleton.Instance.Parametros.UrlGlory;
			this.txtDestinationIP.Text = ICSSingleton.Instance.Parametros.DestinationIP;
			this.txtAcceptPort.Text = ICSSingleton.Instance.Parametros.AcceptPort;
		}

		void lblUser_Click(object sender, EventArgs e) {

		}
		/// <summary>
		/// Hiding keeps the instance and its edited text alive, without writing anything back.
		/// </summary>
		void btnCancelar_Click(object sender, EventArgs e) {
			this.Hide();
		}
		/// <summary>
		/// Validation runs first, so an empty required field throws before anything is saved. The
		/// exception message is then shown to the user.
		/// </summary>
		void btnAceptar_Click(object sender, EventArgs e) {
			try {
				validateParameters();
				saveParameters();
				this.Hide();
				save_action(true);
			} catch(Exception ex) {
				MessageBox.Show(ex.Message);
			}
		}
		void cmbTipoConexionICS_SelectedIndexChanged(object sender, EventArgs e) {
			refrescaPaneles();
		}
		
		/// <summary>
		/// Only txtUrlGlory is checked. Each checked box turns green when filled or coral when
		/// empty, and any empty one throws.
		/// </summary>
		void validateParameters() {
			var controls = new HashSet<Control>();
			controls.Add(this.txtUrlGlory);

			bool validate = true;
			foreach(var control in controls) {
				if(control.Text == "") {
					control.BackColor = Color.FromKnownColor(KnownColor.LightCoral);
					validate = false;
				} else {
					control.BackColor = Color.FromKnownColor(KnownColor.LightGreen);
				}
			}

			if(!validate) {
				throw new Exception("Debe rellenar todos los parámetros obligatorios");
			}
		}
		
		void saveParameters() {
			ICSSingleton.Instance.Parametros.UrlGlory = this.txtUrlGlory.Text;
			ICSSingleton.Instance.Parametros.DestinationIP = this.txtDestinationIP.Text;
			ICSSingleton.Instance.Parametros.AcceptPort = this.txtAcceptPort.Text;
		}


		/// <summary>
		/// Index 0 is the first item in the list, "Directa". Any other selection shows the IP
		/// Finder panel.
		/// </summary>
		void refrescaPaneles() {
			if(this.cmbTipoConexionICS.SelectedIndex == 0) {
				this.panConexionDirecta.Show();
				this.panIpFinder.Hide();
			} else {
				this.panConexionDirecta.Hide();
				this.panIpFinder.Show();
			}
		}

		public void saveConfigAction(Action<bool> callback) {
			this.save_action = callback;
		}
	}
}
